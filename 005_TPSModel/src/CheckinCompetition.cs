/*
 * Builds, for one couple, a check-in list with one entry per given competition, pairing each
 * competition with that couple's competitor record in it and a Selected flag that starts false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TPSModel
{
    public class CheckinCompetition
    {
        Boolean _selected;

        public Competition Competition { get; set; }
        public Competitor Competitor { get; set; }
        public Boolean Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
            }
        }
    }

    public class CheckinCompetitionList : List<CheckinCompetition>
    {
        public CheckinCompetitionList(IEnumerable<Competition> list, Couple couple)
            :base()
        {
            Competitor competitor;
            foreach (Competition comp in list)
            {
                // SingleOrDefault leaves competitor null when the couple is not on this
                // competition's start list and throws if it appears twice; comp.Couples must
                // already be filled, as LoadData does through LoadStartlist.
                competitor = comp.Couples.SingleOrDefault(c => c.Couple.Id == couple.Id);

                Add(
                    new CheckinCompetition()
                    {
                        Competition = comp,
                        Selected = false,
                        Competitor = competitor
                    });
            }
        }
    }
}
