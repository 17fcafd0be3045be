namespace DataModel.Models
{
    /// <summary>
    /// Defines a drawing of one from the floor to one dance in a round.
    /// </summary>
    public class Drawing
    {
        public int Id { get; set; }
        /// <summary>
        /// The heat this participant dances in for one dance of the round. There is one row per
        /// participant per dance.
        /// </summary>
        public int Heat { get; set; }
        public virtual DanceInRound DanceRound { get; set; }
        public virtual Participant Participant { get; set; }
        public virtual Round Round { get; set; }
    }
}
