/*
 * An entity holding a section name, with its Competitions collection started as an empty list.
 */
namespace DataModel.Models
{
    using System.Collections.Generic;
    
    public class Section
    {
        public Section()
        {
            this.Competitions = new List<Competition>();
        }

        public int Id { get; set; }
        public string SectionName { get; set; }
    
        public virtual ICollection<Competition> Competitions { get; set; }
    }
}
