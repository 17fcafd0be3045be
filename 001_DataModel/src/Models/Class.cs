using System.Collections.Generic;
using System.Linq;

namespace DataModel.Models
{
    /// <summary>
    /// Ballroom dancing identifies couples with a letter code associated to the number of starts
    /// they achieved during their different competitions. In Germany the letters used are: C,D,B
    /// </summary>
    public class Class
    {

        /// <summary>
        /// Starts Competitions as an empty list so items can be added before the entity is saved.
        /// AllowedAgeGroups is not initialised and may be null on a new instance.
        /// </summary>
        public Class()
        {
            Competitions = new List<Competition>();
        }

        /// <summary>
        /// Database Id, set by the database
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Shortname for class identification, e.g. "Bb" (Bronze) or"Cl" (Classified)
        /// </summary>
        public string ClassShortName { get; set; }

        /// <summary>
        /// Longname for class identification, e.g. "Bronze" or "Classified"
        /// </summary>
        public string ClassLongName { get; set; }

        /// <summary>
        /// In combined age group competitions with different classes in the same age group,
        /// the rounds get ordered by the class order.
        /// </summary>
        public int OrderWhenCombined { get; set; }

        /// <summary>
        /// A class may only exist in a number of competitions
        /// </summary>
        public virtual ICollection<Competition> Competitions { get; set; }

        /// <summary>
        /// OPtional relation that allows participants from another age group to
        /// particiate this age group too.
        /// </summary>
        public virtual ICollection<AgeGroup> AllowedAgeGroups { get; set; }
    }
}
