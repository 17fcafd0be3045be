using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// One component that judges score, such as TQ (technical qualities) or PS (presentation).
    /// </summary>
    public class JudgingComponent
    {
        public JudgingComponent()
        {
            CompetitionTypes = new List<CompetitionType>();
        }

        public int Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }

        public virtual ICollection<CompetitionType> CompetitionTypes { get; set; }
    }
}
