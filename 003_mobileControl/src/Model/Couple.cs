/*
 * Keeps one couple's judgements and the running sums that judging views bind to. UpdateMarking
 * applies single marks as they arrive. In a normal round (competition Type 1) crosses are counted
 * into TotalSumMarks and, per judge sign, into the shared "all" bucket of SumMarking. In a final
 * each dance has its own bucket holding the judge's place. UpdateMarkingShowFinal stores a final
 * place together with two extra values per judge in MarkingsA and MarkingsB. GetSumMarkingForDance
 * picks or creates the bucket, and change notifications let bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using mobileControl.Helper;

namespace mobileControl.Model
{
    public class Couple:DataObject
    {
        /// <summary>
        /// Holds at most one judgement per dance code and judge sign; lookups use SingleOrDefault
        /// and throw if a pair appears twice.
        /// </summary>
        public List<Judgement> Judgements;

        private int number;

        public int Number
        {
          get { return number; }
          set { number = value; }
        }

        private string niceName;
        public string NiceName
        {
            get { return niceName; }
            set { niceName = value; }
        }

        /// <summary>
        /// The outer key is a dance code, or "all" for normal rounds; the inner key is a judge
        /// sign. Normal rounds store a count of crosses, finals store the place.
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> sumMarking;
        public Dictionary<string, Dictionary<string, int>> SumMarking
        {
          get { return sumMarking; }
          set { sumMarking = value; }
        }

        /// <summary>
        /// Null until the first UpdateMarkingShowFinal creates it; DictionaryDoubleItemConverter
        /// turns null into an empty binding value.
        /// </summary>
        private Dictionary<string, double> markingsA;
        public Dictionary<string, double> MarkingsA
        {
            get { return markingsA; }
            set { markingsA = value; }
        }


        private Dictionary<string, double> markingsB;
        public Dictionary<string, double> MarkingsB
        {
            get { return markingsB; }
            set { markingsB = value; }
        }

        /// <summary>
        /// Count of crosses across all judges and dances in a normal round; the setter notifies
        /// only when the value changes.
        /// </summary>
        private int _totalSumMarks;
        public int TotalSumMarks
        {
            get
            {
                return _totalSumMarks;
            }
            set
            {
                if (_totalSumMarks != value)
                {
                    _totalSumMarks = value;
                    this.NotifyPropertyChanged("TotalSumMarks");
                }
            }
        }


        /// <summary>
        /// Creates one empty bucket per dance code, or a single "all" bucket when dances is null. A
        /// duplicate dance code throws ArgumentException from Dictionary.Add.
        /// </summary>
        public Couple(List<Dance> dances)
        {
            this.Judgements = new List<Judgement>();
            this.SumMarking = new Dictionary<string, Dictionary<string, int>>();
            if (dances != null)
            {
                foreach (Dance dance in dances)
                {
                    this.SumMarking.Add(dance.Code, new Dictionary<string, int>());
                }
            }
            else
            {
                this.SumMarking.Add("all", new Dictionary<string, int>());
            }
        }

        /// <summary>
        /// Takes the number from field 0 and builds NiceName from fields 1 to 5 as "1 2 / 3 4 (5)".
        /// Trim removes only outer spaces, so empty fields still leave the slash and parentheses.
        /// Buckets are set up as in the other constructor.
        /// </summary>
        public Couple(string line, List<Dance> dances)
        {
            string[] parts = TPSModel.Model.TPSSplitter(line);
            this.Number = int.Parse(parts[0]);
            this.NiceName = String.Format("{0} {1} / {2} {3} ({4})", parts[1], parts[2], parts[3], parts[4],parts[5]).Trim();
            
            this.Judgements = new List<Judgement>();
            this.SumMarking = new Dictionary<string, Dictionary<string, int>>();
            if (dances != null)
            {
                foreach (Dance dance in dances)
                {
                    this.SumMarking.Add(dance.Code, new Dictionary<string, int>());
                }
            }
            else
            {
                this.SumMarking.Add("all", new Dictionary<string, int>());
            }
        }

        /// <summary>
        /// Only the "all" bucket and the total are reset; per-dance buckets from finals keep their
        /// values.
        /// </summary>
        public void ClearMarking()
        {
            this.Judgements.Clear();
            this.TotalSumMarks = 0;
            if (this.SumMarking.ContainsKey("all"))
            {
                this.SumMarking.Remove("all");
                this.SumMarking.Add("all", new Dictionary<string, int>());
            }
        }

        /// <summary>
        /// Records a final place for one judge and dance. The judgement's Value and that dance's
        /// bucket entry both become place, overwriting any earlier value. A and B are stored per
        /// judge sign only, so a later dance replaces the values from an earlier one.
        /// </summary>
        public void UpdateMarkingShowFinal(Competition context, string danceCode, string judgeSign, double A, double B, int place)
        {
            Judgement judgement = this.Judgements.SingleOrDefault(j => j.Dance.Code == danceCode && j.Judge.Sign == judgeSign);
            if (judgement == null)
            {
                var judge = context.Judges.SingleOrDefault(j => j.Sign == judgeSign);
                var dance = context.Dances.SingleOrDefault(d => d.Code == danceCode);
                judgement = new Judgement() { Judge = judge, Dance = dance };
                this.Judgements.Add(judgement);
            }
            judgement.Value = place;
            Dictionary<string, int> sumMarking = this.GetSumMarkingForDance(context.Type, danceCode);
            if (!sumMarking.ContainsKey(judgeSign))
            {
                sumMarking.Add(judgeSign, 0);
            }
            sumMarking[judgeSign] = place;

            //Plausibility calculation stuff
            if (this.markingsA == null)
            {
                this.markingsA = new Dictionary<string, double>();
            }

            if (this.markingsB == null)
            {
                this.markingsB = new Dictionary<string, double>();
            }
            if (!this.markingsA.ContainsKey(judgeSign))
            {
                this.markingsA.Add(judgeSign, 0);
            }
            if (!this.markingsB.ContainsKey(judgeSign))
            {
                this.markingsB.Add(judgeSign, 0);
            }
            this.markingsA[judgeSign] = A;
            this.markingsB[judgeSign] = B;

            this.NotifyPropertyChanged("SumMarking");
            this.NotifyPropertyChanged("MarkingsA");
            this.NotifyPropertyChanged("MarkingsB");
            this.NotifyPropertyChanged("TotalSumMarks");
        }

        /// <summary>
        /// Applies one mark from a judge. In a normal round the marking is " " to clear, "X" for a
        /// cross, "1" or "2" for the others values, or "L"; any other string changes nothing. In a
        /// final the marking is parsed as a place, and a non-number gives 0. Example: judge A
        /// crosses dance W, so Value becomes 1, TotalSumMarks goes from 0 to 1 and all[A] from 0 to
        /// 1. A following "1" sets Value 0 and Others 1, TotalSumMarks back to 0, and all[A] to 1 +
        /// 0 - 1 = 0.
        /// </summary>
        public void UpdateMarking(Competition context, string danceCode, string judgeSign, string marking)
        {
            Judgement judgement = this.Judgements.SingleOrDefault(j => j.Dance.Code == danceCode && j.Judge.Sign == judgeSign);
            bool newItem = false;
            if (judgement == null)
            {
                newItem = true;
                var judge = context.Judges.SingleOrDefault(j => j.Sign == judgeSign);
                var dance = context.Dances.SingleOrDefault(d => d.Code == danceCode);
                judgement = new Judgement() { Judge = judge, Dance = dance };
                this.Judgements.Add(judgement);
            }
            // 1 when this judge's cross is already counted, else 0.
            int oldValue = judgement.Value;
            if (context.Type == 1)
            {//Normal Round
                switch (marking)
                {
                    // Clearing removes the judgement from the list. A cleared cross leaves Value
                    // at -1, so the sum update below subtracts oldValue 1 and adds nothing.
                    case " ":
                        if (newItem)
                        {
                            judgement.Value = 0;
                        }
                        else
                        {
                            if (judgement.Value == 1)
                            {
                                this.TotalSumMarks -= 1;
                                judgement.Value = -1;
                            }
                            else
                            {
                                judgement.Value = 0;
                            }
                        }
                        this.Judgements.Remove(judgement);
                        break;
                    case "X":
                        judgement.Value = 1;
                        judgement.Others = 0;
                        // Adding 1 - oldValue keeps a repeated X from being counted twice.
                        this.TotalSumMarks += 1 - oldValue;
                        break;
                    case "1":
                        this.TotalSumMarks -= oldValue;
                        judgement.Value = 0;
                        judgement.Others = 1;
                        break;
                    case "2":
                        this.TotalSumMarks -= oldValue;
                        judgement.Value = 0;
                        judgement.Others = 2;
                        break;
                    // L sets only Others; since Value is unchanged, a cross already given stays in
                    // place.
                    case "L":
                        judgement.Others = 3;
                        break;
                    default:
                        break;
                }
            }
            else
            {//Final Round
                int value=0;
                if (Int32.TryParse(marking, out value))
                    judgement.Value = value;
                else
                    judgement.Value = 0;
            }
            Dictionary<string, int> sumMarking = this.GetSumMarkingForDance(context.Type, danceCode);
            if (!sumMarking.ContainsKey(judgeSign))
            {
                sumMarking.Add(judgeSign, 0);
            }
            // For a new judgement, a normal round adds only a cross to the judge's running count.
            // In a final the bucket takes the place, with negative values stored as 0.
            if (newItem)
            {
                if (context.Type == 1)
                {
                    sumMarking[judgeSign] = sumMarking[judgeSign] + (judgement.Value > 0 ? judgement.Value : 0);
                }
                else
                {
                    sumMarking[judgeSign] = judgement.Value > 0 ? judgement.Value : 0;
                }
            }
            else
            {

                // For an existing item only the change of the cross is added, so a repeated X or
                // L leaves the sum as it is and a 1 or 2 over a cross lowers it.
                if (context.Type == 1)
                    sumMarking[judgeSign] = sumMarking[judgeSign] + (judgement.Value > 0 ? judgement.Value : 0) - oldValue;
                else
                    sumMarking[judgeSign] = judgement.Value;
            }
            this.NotifyPropertyChanged("SumMarking");
            this.NotifyPropertyChanged("TotalSumMarks");
        }

        /// <summary>
        /// Returns the stored judgement, or a new zero judgement that is not added to Judgements,
        /// so SaveResults can read unmarked cells without changing the couple.
        /// </summary>
        public Judgement GetResult(Dance dance, Judge judge)
        {
            Judgement result = this.Judgements.SingleOrDefault(j => j.Dance.Code == dance.Code && j.Judge.Sign == judge.Sign);
            if (result == null)
                result = new Judgement() { Dance = dance, Judge = judge, Others = 0, Value = 0 };
            return result; 
        }

        /// <summary>
        /// Type 1 shares the "all" bucket across dances and ignores danceCode; other types get one
        /// bucket per dance code. A missing bucket is created and kept, so the returned dictionary
        /// can be written to directly.
        /// </summary>
        public Dictionary<string, int> GetSumMarkingForDance(int competitionType, string danceCode)
        {

            if (competitionType == 1)
            {
                if (!this.SumMarking.ContainsKey("all"))
                {
                    this.SumMarking.Add("all", new Dictionary<string, int>());
                }

                return this.SumMarking["all"];
            }
            else
            {
                if (!this.SumMarking.ContainsKey(danceCode))
                {
                    this.SumMarking.Add(danceCode, new Dictionary<string, int>());
                }

                return this.SumMarking[danceCode];
            }
        }



    }
}
