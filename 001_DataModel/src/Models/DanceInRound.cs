using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// Defines a dance for a round including links to the drawing ( participant starting in a dance)
    /// </summary>
    public class DanceInRound
    {
        public int Id { get; set; }

        /// <summary>
        /// The order in which the dances are to be danced
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// The flag is used to calculate different Scaling for soloists in Introductions Dances 
        /// </summary>
        public bool IsSolo { get; set; }

        public virtual Dance Dance { get; set; }
        public virtual Round Round { get; set; }
        public virtual ICollection<Drawing> Drawings { get; set; }

        /// <summary>
        /// Contains one drawing from the dancefloor to a dance in the round.
        /// </summary>
        public DanceInRound()
        {
            // Starts empty, so heat drawings can be added before the round is saved.
            Drawings = new List<Drawing>();
        }
    }


}
