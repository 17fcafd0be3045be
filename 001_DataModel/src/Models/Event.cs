/*
 * An event with a title and place; the constructor starts Competitions as an empty list, so a new
 * Event can take competitions at once.
 */
using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// A dance event that holds competitions.
    /// </summary>
    public class Event
    {
        public Event()
        {
            Competitions = new List<Competition>();
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public string Place { get; set; }

        public virtual ICollection<Competition> Competitions { get; set; }
    }
}
