
namespace mobileControl.Model
{
    /// <summary>
    /// Representing a judgement of a couple
    /// </summary>
    public class Judgement
    {
        /// <summary>
        /// A single mark given by one judge to one couple in one dance.
        /// </summary>
        public Judge Judge { get; set; }   
        public Dance Dance { get; set; }
        public int Value { get; set; }
        public int Others { get; set; }
               
    }
}
