/*
 * Picks the calculator by the competition type's federation: only an exact, case-sensitive "DTV"
 * gets DTV ranking points, and any other value, null included, gets the zeroing calculator.
 */
using DataModel;
using General.Rules;
using General.Rules.PointCalculation;
using DataModel.Models;

namespace General.Rules.PointCalculation
{
    public static class PointCalculatorFactory
    {
        public static IPointCalculator GetCalculator(Competition competition)
        {
            if (competition.CompetitionType.Federation == "DTV")
            {
                return new DTVPointCalculator();
            }
            return new NoPointsCalculator();
        }
    }
}
