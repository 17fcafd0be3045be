using System.Collections.Generic;
using System.Data.Entity;

namespace DataModel.Models
{
    /// <summary>
    /// Defines an age group
    /// </summary>
    public class AgeGroup 
    {

        /// <summary>
        /// Database Id, set by the database
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name of the age group.
        /// Examples:
        /// Kleine Kinder
        /// Kinder II
        /// Jugend II
        /// Senioren IV-S
        /// </summary>
        public string AgeGroupName { get; set; }

        /// <summary>
        /// Short name for cade generation.
        /// Typical name "cKIII"
        /// </summary>
        public string ShortName { get; set; }

        /// <summary> 
        /// Some cometition seem to define an explicit order of age groups,
        /// this would be the appropriate field to store it.
        /// </summary>
        public int OrderWhenCombined { get; set; }

        /// <summary>
        /// Has no constructor default, so it stays null until assigned.
        /// </summary>
        public string AgeGroupCode { get; set; }


        /// <summary>
        /// Optional relation ship of allowed age groups for participants
        /// in this age group match. Used for adults results,
        /// e.g all participants with the age group "Adults B" could also
        /// participate in the age group "Senior S I - S IV"
        /// This relation ship is NOT symetrical this implies, that
        /// adults age groups must have a relation of "Senior S I - S IV",
        /// but not the other way round
        /// </summary>
        public virtual ICollection<Class> Classes { get; set; }

    }
}
