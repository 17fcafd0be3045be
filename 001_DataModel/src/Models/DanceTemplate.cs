/*
 * Turns a template's comma-separated list of dance ids into Dance entities looked up in the
 * context, keeping list order and numbering their DefaultOrder from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataModel.Models
{
    /// <summary>
    /// Defines a template for dances in competition.
    /// It is combined with the agegroup and the class defined in the competition.
    /// </summary>
    public class DanceTemplate
    {
        public int Id { get; set; }
        public string Dances { get; set; }
        public virtual Section Section { get; set; }
        public virtual Class Class { get; set; }
        public virtual AgeGroup AgeGroup { get; set; }

        /// <summary>
        /// Entries that don't parse as integers or match no dance are skipped, so "3,x,7" yields
        /// dances 3 and 7 with DefaultOrder 1 and 2; Dances must not be null.
        /// </summary>
        public IEnumerable<Dance> GetDances(ScrutinusContext context )
        {
            var result = new List<Dance>();
            var danceIds = Dances.Split(',');

            foreach (var danceid in danceIds)
            {
                int value;
                if (Int32.TryParse(danceid, out value))
                {
                    var dance = context.Dances.SingleOrDefault(d => d.Id == value);
                    if (dance != null)
                    {
                        result.Add(dance);
                    }
                }
            }

            for(var i=0;i<result.Count;i++)
            {
                // Writes to the entities returned by the context, so a later SaveChanges on that
                // context stores the new order.
                result[i].DefaultOrder = i+1;
            }
            
            return result;
        }
    }
}
