/*
 * One judge's mark for one dance; SetMarks stores an X as Value 1 and a final-round number as
 * itself.
 */
namespace TPSModel
{
    public class Mark
    {
        public Offical Judge { get; set; }
        public int Value { get; set; }
        public string Dance { get; set; }
        public double MarkA { get; set; }
        public double MarkB { get; set; }
        public double MarkC { get; set; }
        public double MarkD { get; set; }
        public double MarkE { get; set; }
    }
}
