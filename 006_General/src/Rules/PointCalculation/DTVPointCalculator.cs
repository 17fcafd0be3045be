/*
 * Gives ranking points to finalists: each scoring finalist gets one point per finalist placed
 * behind them, capped at 20. Finalists without a class, and those in the class whose Id is 7
 * unless IsWinnerCouple is set, are skipped and keep their previous RankingPoints. When the final
 * mixes age groups or classes, which couples are counted depends on the participant's age group or
 * class order. Points is not touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DataModel;
using General;
using DataModel.Models;

namespace General.Rules.PointCalculation
{
    public class DTVPointCalculator : IPointCalculator
    {
        #region IPointCalculator Member

        public void CalculatePoints(IEnumerable<Participant> participants)
        {
            var winnerCouple = participants.Where(p => p.State == CoupleState.Final).ToList();
            var agegroups = winnerCouple.Select(p => p.AgeGroup).OrderBy(a=>a.OrderWhenCombined).Distinct();
            // Finalists without a class get no points and do not count as a class.
            var classes = winnerCouple.Select(p => p.Class).Where(c => c != null).OrderBy(c=>c.OrderWhenCombined).Distinct();

            foreach (var participant in winnerCouple)
            {
                if (participant.Class == null)
                    continue;
                if (participant.Class.Id == 7 && !participant.IsWinnerCouple)
                    continue;

                // One age group and one class: every finalist counts. Several age groups take
                // precedence over several classes.
                if (agegroups.Count() == 1 && classes.Count() == 1)
                {
                    CalculatePointsUncombined(participants, participant);
                    continue;
                }

                if (agegroups.Count() > 1)
                {
                    CalculatePointsCombinedAgeGroup(participants, participant, agegroups);
                    continue;
                }

                CalculatePointsCombinedClass(participants, participant, classes);
            }
        }

        private void CalculatePointsCombinedClass(IEnumerable<Participant> participants, Participant participant, IEnumerable<Class> classes)
        {
            // The first class in combined order counts against all finalists; later classes count
            // only finalists of their own class.
            if (participant.Class.OrderWhenCombined == classes.First().OrderWhenCombined)
            {
                CalculatePointsUncombined(participants, participant);
                return;
            }

            var sameClassParticipants = participants.Where(p=>p.Class != null && p.Class.OrderWhenCombined == participant.Class.OrderWhenCombined);
            CalculatePointsUncombined(sameClassParticipants, participant);
        }

        private void CalculatePointsCombinedAgeGroup(IEnumerable<Participant> participants, Participant participant, IEnumerable<AgeGroup> agegroups)
        {
            // Reversed from the class rule: the first age group counts only its own age group,
            // later age groups count against all finalists.
            if (participant.AgeGroup.OrderWhenCombined == agegroups.First().OrderWhenCombined)
            {
                var sameAgeGroupParticipants = participants.Where(p=>p.AgeGroup.OrderWhenCombined == participant.AgeGroup.OrderWhenCombined);
                CalculatePointsUncombined(sameAgeGroupParticipants, participant);
                return;
            }
            
            CalculatePointsUncombined(participants, participant);
        }

        private static void CalculatePointsUncombined(IEnumerable<Participant> participants, Participant participant)
        {
            // Couples sharing a place do not count each other, and a missing place gives zero.
            // Example: places 1 to 6, the couple on place 2 has four behind it and gets 4; 25
            // behind would give 20.
            var points = participants.Count(p => p.PlaceFrom > participant.PlaceFrom && p.PlaceFrom != null && participant.PlaceFrom != null && p.State == CoupleState.Final);
            participant.RankingPoints = points <= 20 ? points : 20;
        }

        #endregion
    }
}
