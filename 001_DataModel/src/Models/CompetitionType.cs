using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// The competition type defines the type of a competition. It has a shortname, that could be used inside the 
    /// application, when a more detailed description not is necessary.
    /// The datafield CompetitionKind defines if we are dealing with a "Solo","Duo" or "Team" competition. as a general rule.
    /// </summary>
    public class CompetitionType
    {
        public int Id { get; set; }
        public string Federation { get; set; }
        public string TypeString { get; set; }
        public string ShortName { get; set; }
        public bool HasRankingPoints { get; set; }
        public string CompetitionKind { get; set; }
        public bool IsTeamCompetition { get; set; }
        /// <summary>
        /// Virtual, so Entity Framework can lazy-load the rule.
        /// </summary>
        public virtual CompetitionRule CompetitionRule { get; set; }
        public virtual ICollection<JudgingComponent> JudgingComponents { get; set; }

        /// <summary>
        /// Starts with an empty JudgingComponents list, so components can be added to a new type
        /// before it is saved without a null check.
        /// </summary>
        public CompetitionType()
        {
            JudgingComponents = new List<JudgingComponent>();
        }
    }
}
