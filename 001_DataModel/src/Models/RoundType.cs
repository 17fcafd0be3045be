/*
 * An entity for a kind of round with a name and final and drawing flags; its constructor starts
 * Rounds as an empty list.
 */
namespace DataModel.Models
{
    using System.Collections.Generic;
    
    public class RoundType
    {
        public RoundType()
        {
            this.Rounds = new List<Round>();
        }

        public int Id { get; set; }
        public bool IsFinal { get; set; }
        public bool HasDrawing { get; set; }
        public string Name { get; set; }
        public string AllowedMarkingTypes { get; set; }
    
        public virtual ICollection<Round> Rounds { get; set; }
    }
}
