/*
 * Zeroes both Points and RankingPoints of every participant given; the factory uses it for any
 * federation other than DTV.
 */
using System.Collections.Generic;

using DataModel;
using General.Rules;
using DataModel.Models;

namespace General.Rules.PointCalculation
{
    public class NoPointsCalculator : IPointCalculator
    {
        #region IPointCalculator Member

        public void CalculatePoints(IEnumerable<Participant> participants)
        {
            foreach (var participant in participants)
            {
                participant.Points = 0;
                participant.RankingPoints = 0;
            }
        }

        #endregion
    }
}
