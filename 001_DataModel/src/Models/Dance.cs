using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// Defines a final dance for a round. 
    /// </summary>
    public class Dance
    {
        public int Id { get; set; }
        public string DanceName { get; set; }
        /// <remarks>
        /// With short names they can be used in combined dances, and not taking up too much space 
        /// in the spinlists.
        /// </remarks>
        public string ShortName { get; set; }
        /// <summary>
        /// DanceTemplate.GetDances overwrites this with the dance's position in the template.
        /// </summary>
        public int DefaultOrder { get; set; }

        public virtual ICollection<DanceInRound> DanceInRound { get; set; }
        public virtual ICollection<DancesInCompetition> DancesCompetition { get; set; }

        /// <summary>
        /// Both link collections start empty, so a new dance can be linked before it is saved.
        /// </summary>
        public Dance()
        {
            DanceInRound = new List<DanceInRound>();
            DancesCompetition= new List<DancesInCompetition>();
        }
    }

    /// <summary>
    /// Links a dance to a competition. DanceOrder sets its position there, and IsSolo marks it as a
    /// soloist dance for that competition only.
    /// </summary>
    public class DancesInCompetition
    {
        public int Id { get; set; }
        public int DanceOrder { get; set; }
        public bool IsSolo { get; set; }

        public virtual Competition Competition { get; set; }
        public virtual Dance Dance { get; set; }
    }

}
