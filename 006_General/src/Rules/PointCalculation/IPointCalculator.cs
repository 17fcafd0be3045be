/*
 * Declares a contract that computes points for a set of participants and returns nothing.
 */
using System.Collections.Generic;
using DataModel.Models;

namespace General.Rules.PointCalculation
{
    public interface IPointCalculator
    {
        void CalculatePoints(IEnumerable<Participant> participants);
    }
}
