/*
 * Writes heat assignments for a round as Drawing rows and reads them back. SaveHeats takes the
 * heats for each dance, keyed by dance short name, and adds one Drawing per participant with its
 * zero-based heat index, then saves once. GetHeats queries the round's Drawings ordered by dance
 * sort order, heat and participant number, and rebuilds per-dance lists of heats by watching where
 * those values change.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DataModel.Models;

namespace DataModel.ModelHelper
{
    public static class HeatsHelper
    {

        /// <summary>
        /// Heat numbers come from list positions, so {"SW": [[p1,p2],[p3]]} gives p1 and p2 heat 0
        /// and p3 heat 1.
        /// </summary>
        public static void SaveHeats(ScrutinusContext context, Dictionary<string, List<List<Participant>>> heatDefinition, ICollection<DanceInRound> dances, int roundId)
        {
            int danceCount = 0;
            foreach (DanceInRound d in dances)
            {
                danceCount++;
                List<List<Participant>> thisDance;
                // A dance-specific entry wins over "All Dances". A dance with neither is skipped
                // and gets no drawings.
                if (heatDefinition.ContainsKey(d.Dance.ShortName))
                {
                    thisDance = heatDefinition[d.Dance.ShortName];
                }
                else if (heatDefinition.ContainsKey("All Dances"))
                {
                    thisDance = heatDefinition["All Dances"];
                }
                else
                {
                    continue;
                }

                int heatNumber = 0;
                foreach (List<Participant> heat in thisDance)
                {
                    foreach (Participant p in heat)
                    {

                        // Single throws if roundId matches no round or several rounds.
                        Drawing drawing = new Drawing()
                        {
                            Participant = p,
                            DanceRound = d,
                            Heat = heatNumber,
                            Round = context.Rounds.Single(r => r.Id == roundId)
                        };
                        context.Drawings.Add(drawing);
                    }
                    // This increments even for an empty heat, so later heat numbers still match
                    // list positions. GetHeats cannot recreate empty heats.
                    heatNumber++;
                }

            }

            // Nothing is saved until every dance is processed.
            context.SaveChanges();
        }

        public static Dictionary<DanceInRound, List<List<Participant>>> GetHeats(ScrutinusContext context, int roundId)
        {
            Dictionary<DanceInRound, List<List<Participant>>> result = new Dictionary<DanceInRound, List<List<Participant>>>();

            var drawings = from d in context.Drawings
                           where d.Round.Id == roundId
                           orderby d.DanceRound.SortOrder, d.Heat, d.Participant.Number
                           select d;

            // The -1 starting values force the first row to open a new dance entry.
            int currentSortOrder = -1, currentHeat = -1;
            List<List<Participant>> currentDance = null;
            List<Participant> contestants = null;

            foreach (Drawing d in drawings)
            {
                // The first row of a dance sets currentHeat to its heat, so the check below adds
                // no extra empty heat.
                if (d.DanceRound.SortOrder != currentSortOrder)
                {
                    currentSortOrder = d.DanceRound.SortOrder;
                    currentHeat = d.Heat;
                    currentDance = new List<List<Participant>>();
                    contestants = new List<Participant>();
                    currentDance.Add(contestants);
                    result.Add(d.DanceRound, currentDance);
                }

                if(currentHeat != d.Heat)
                {
                    contestants = new List<Participant>();
                    currentHeat = d.Heat;
                    currentDance.Add(contestants);
                }

                contestants.Add(d.Participant);

            }

            return result;
        }

    }
}
