/*
 * Declares a contract that turns participants, a round's dances and a heat count into string-keyed
 * participant groups.
 */
using System.Collections.Generic;
using DataModel.Models;

namespace General.Drawing
{
    public interface IRoundDrawer
    {
        Dictionary<string, List<List<Participant>>> CreateDrawing(
            List<Participant> participants, 
            List<DanceInRound> dances,
            int heatCount);
    }
}
