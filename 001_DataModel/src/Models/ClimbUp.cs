namespace DataModel.Models
{
    /// <summary>
    /// Special event that stores information if a couple participates
    /// in a competition because of a better age group or class.
    /// If e.g.a couple starts in age group S III B and they start in
    /// the age group S III A, this would result in a climb up for them
    /// </summary>
    public class ClimbUp
    {

        /// <summary>
        /// Database Id, set by the database
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The competition affected by the event
        /// </summary>
        public virtual Competition Competition { get; set; }

        /// <summary>
        /// The couple that climbs into the competition
        /// </summary>
        public virtual Couple Couple { get; set; }

        /// <summary>
        /// The new class for this couple in the competition
        /// </summary>
        public virtual Class NewClass { get; set; }
    }
}
