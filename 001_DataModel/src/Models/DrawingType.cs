namespace DataModel.Models
{
    /// <summary>
    /// Defines the way how the participants are drawn ordered according to their starting number.
    /// of even or odd starting number
    /// </summary>
    public class DrawingType
    {
        /// <summary>
        /// A lookup row holding only an id and a display name.
        /// </summary>
        public int Id { get; set; }
        public string DrawingName { get; set; }
    }
}
