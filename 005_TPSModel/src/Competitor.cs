/*
 * Tracks one couple's entry in a competition and turns TPS result records into per-round judge
 * marks. State changes raise PropertyChanged so listeners are notified. SetMarks splits a record
 * with Model.TPSSplitter, looks up each judge by sign in Model.Instance.Officals, and appends Mark
 * objects to Results under the round key. Competition, with its Dances, and Model.Instance must be
 * set before SetMarks is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TPSModel.Enumerations;

namespace TPSModel
{
    public class Competitor : INotifyPropertyChanged
    {
        private CoupleState _state;
        public int Star
        {
            get;
            set;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invokes PropertyChanged only when a handler is attached; with no subscribers it does
        /// nothing.
        /// </summary>
        protected void RaiseEvent(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public CoupleState State
        {
            get
            {
                return _state;
            }
            set
            {
                // The event fires only on a real change, so assigning the current state again
                // notifies no one.
                if (_state != value)
                {
                    _state = value;
                    RaiseEvent("State");
                }
            }
        }
        public Couple Couple { get; set; }
        public Competition Competition { get; set; }
        public object WDSFParticipant { get; set; }
        public int Number { get; set; }
        public int PlaceFrom { get; set; }
        public int PlaceTo { get; set; }
        public string LastRound { get; set; }
        public double TotalMarking { get; set; }
        public String[] RawData { get; set; }
        /// <summary>
        /// Keyed by round name; each list holds the marks of all judges for all dances of that
        /// round, and repeated calls keep appending to it.
        /// </summary>
        public Dictionary<string, List<Mark>> Results { get; set; }
        /// <summary>
        /// Record layout: field 2 is the judge count, then three fields per judge starting at field
        /// 3, with the sign at 3+3i and the marks at 4+3i. With 2 judges, judge 0 uses fields 3 and
        /// 4 and judge 1 uses fields 6 and 7; fields 5 and 8 are not read. Calling it twice for the
        /// same round adds the marks to the same list again.
        /// </summary>
        public void SetMarks(string data, string round)
        {
            if (Results == null)
                Results = new Dictionary<string, List<Mark>>();
            String[] rawUserData = Model.TPSSplitter(data);
            int numberOfJudges = int.Parse(rawUserData[2]);
            
            for (int i = 0; i < numberOfJudges; i++) // loop through all judges
            {
                String[] marks = Model.TPSSplitter(rawUserData[i * 3 + 4]);
                // A judge whose mark field is empty or "0" is skipped before any round list is
                // created, so a round where every judge is skipped gets no Results entry.
                if (marks.Length == 1 && (marks[0] == "" || marks[0] == "0"))
                    continue;
                String judgeSign = rawUserData[i * 3 + 3];
                // Judge is null when no official has this sign; SingleOrDefault throws if two
                // officials share it.
                Offical judge = Model.Instance.Officals.SingleOrDefault(o => o.Sign == judgeSign);
                
                List<Mark> roundMarks;
                if (Results.ContainsKey(round))
                    roundMarks = Results[round];
                else
                {
                    roundMarks = new List<Mark>();
                    Results.Add(round, roundMarks);
                }
                // Marks are matched to Competition.Dances by position; a dance without a matching
                // mark field gets nothing.
                for (int j = 0; j < Competition.Dances.Count; j++)
                {
                    // An "X" is stored as Value 1 in every round.
                    if (marks.Length > j && marks[j] == "X")
                    {
                        roundMarks.Add(new Mark()
                        {
                            Dance = Competition.Dances[j],
                            Judge = judge,
                            Value = 1                            
                        });
                    }
                    else
                    {
                        int number = 0;
                        if (marks.Length > j)
                        {
                            if (int.TryParse(marks[j], out number))
                            {
                                // Numeric marks are kept only for round "F"; in other rounds
                                // anything but "X" is dropped. For example, "3" in round "1" adds
                                // nothing, while in "F" it adds Value 3. Text that fails to parse
                                // is dropped in every round.
                                if (round == "F")
                                {
                                    roundMarks.Add(new Mark()
                                        {
                                            Dance = Competition.Dances[j],
                                            Judge = judge,
                                            Value = number
                                        });
                                }
                            }
                        }
                    }
                }
            }
        }

        
    }
}
