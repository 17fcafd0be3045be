/*
 * Builds the view models for scoring a final round from the database. SkatingFinalViewModel loads
 * the round and lists its adjudicators sorted by sign. For each dance and each qualified couple,
 * it fills a score view model's Ranks with one Marking per adjudicator in that order. Any missing
 * marking is created with Mark 0 and saved, and HasAllMarks reads a 0 as a mark not yet entered.
 * The Rule9 to Rule11 view models hold per-couple working values, and CloneForRule10_11 prepares a
 * copy sized to the number of finalists.
 */
namespace General.Rules.Skating.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using DataModel.Models;

    public class AdjudicatorCharViewModel
    {
        public string Name { get; set; }
        public string Char { get; set; }
        public int JudgeId { get; set; }
    }

    public class ResultsBaseViewModel : ViewModelBase
    {
        public int Id { get; set; }
        public string AgeClassName { get; set; }
        public string DisciplineName { get; set; }
        public DateTime Date { get; set; }

        public IList<AdjudicatorCharViewModel> Adjudicators { get; set; }
    }

    public class SkatingCalculation : ViewModelBase
    {
        private int sum;
        private int count;
        private bool visible = false;

        /// <summary>
        /// Count 3 and Sum 7 give "3 (7)"; a Count of zero or below gives " - " whatever Sum holds.
        /// </summary>
        public string Label
        {
            get { return count > 0 ? string.Format("{0} ({1})", Count, Sum) : " - "; }
        }
        
        /// <summary>
        /// Label is derived from Sum and Count, so their setters raise the change for Label rather
        /// than for themselves.
        /// </summary>
        public int Sum
        {
            get { return sum; }
            set { sum = value; RaisePropertyChanged(() => Label); }
        }
        public int Count
        {
            get { return count; }
            set { count = value; RaisePropertyChanged(() => Label); }
        }


        public bool Visible
        {
            get { return visible; }
            set { visible = value; RaisePropertyChanged(() => Visible); }
        }

        /// <summary>
        /// Unlike Label, this has no check on Count, so Count 0 and Sum 0 give "0 (0)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", Count, Sum);
        }
    }

    public class SkatingFinalDanceScoreViewModel : ViewModelBase
    {
        /// <summary>
        /// All collections start empty, so callers can add to them without null checks.
        /// </summary>
        public SkatingFinalDanceScoreViewModel()
        {
            SkatingComments = new List<string>();
            SkatingLog = new List<string>();
            Ranks = new List<Marking>();
            ShowRanks = new List<bool>();
            Calculations = new ObservableCollection<SkatingCalculation>();
        }

        /// <summary>
        /// Name and CountryName are read through participant.Couple, so the participant must have a
        /// Couple.
        /// </summary>
        public SkatingFinalDanceScoreViewModel(Participant participant) : this()
        {
            Id = participant.Id;
            Name = participant.Couple.NiceName;
            CountryName = participant.Couple.Country;
            StartNumber = participant.Number;
        }

        private decimal rank;

        public int Id { get; set; }
        public string Name { get; set; }
        public string CountryName { get; set; }
        public int StartNumber { get; set; }

        public List<bool> ShowRanks { get; set; }
        public List<string> SkatingComments { get; set; }
        public List<string> SkatingLog { get; set; }

        public decimal Rank
        {
            get { return rank; }
            set { rank = value; RaisePropertyChanged(() => Rank);  }
        }

        private IList<Marking> ranks;

        /// <summary>
        /// Filled by SkatingFinalViewModel with one Marking per adjudicator, in the same sign order
        /// as its Adjudicators list.
        /// </summary>
        public IList<Marking> Ranks
        {
            get { return ranks; }
            set { ranks = value; RaisePropertyChanged(() => Ranks); }
        }

        private ObservableCollection<SkatingCalculation> calculations;

        public ObservableCollection<SkatingCalculation> Calculations
        {
            get { return calculations; }
            set { calculations = value; RaisePropertyChanged(() => Calculations); }
        }

        public override string ToString()
        {
            return string.Format("{0} on rank {1}", StartNumber, Rank);
        }
    }

    public class SkatingFinalDanceViewModel
    {
        public string Name { get; set; }
        public int DanceId { get; set; }
        public ICollection<SkatingFinalDanceScoreViewModel> Participants { get; set; }

        public SkatingFinalDanceViewModel()
        {
            Participants = new List<SkatingFinalDanceScoreViewModel>();
        }

        /// <summary>
        /// A Mark of 0 is the value given to markings created without a score. An empty
        /// Participants collection counts as complete.
        /// </summary>
        public bool HasAllMarks()
        {
            return !Participants.Any(p => p.Ranks.Any(m => m.Mark == 0));
        }
    }

    public class SkatingFinalRoundRule9To11ViewModel
    {
        public SkatingFinalRoundRule9To11ViewModel()
        {
            Calculations = new ObservableCollection<decimal>();
            // This handler only writes a debug line and does not change any state.
            Calculations.CollectionChanged += (sender, args) =>
            {
                Debug.WriteLine("Skating Calculations changed");
            };
            Ranks = new List<decimal>();
            Sums = new List<decimal>();

            SkatingComments = new List<string>();
            SkatingLog = new List<string>();
        }

        public string Name { get; set; }
        public string CoupleCountryName { get; set; }
        public int StartNumber { get; set; }
        public int Rank { get; set; }
        public List<decimal> Ranks { get; set; }
        public List<decimal> Sums { get; set; }
        public decimal Sum { get; set; }
        public bool IsResolved { get; set; }

        public ObservableCollection<decimal> Calculations { get; set; }
        public IList<string> SkatingComments { get; set; }
        public List<string> SkatingLog { get; set; }

        public override string ToString()
        {
            return string.Format("{0} on rank {1}", StartNumber, Rank);
        }

        /// <summary>
        /// The copy gets its own list of Ranks, so editing it leaves the source untouched. Sum,
        /// Rank and IsResolved keep their defaults, and SkatingLog stays empty. For totalFinalists
        /// 6, Calculations and Sums each get six zeros and SkatingComments gets six empty strings;
        /// 0 or less adds nothing.
        /// </summary>
        public SkatingFinalRoundRule9To11ViewModel CloneForRule10_11(int totalFinalists)
        {
            var result = new SkatingFinalRoundRule9To11ViewModel
            {
                StartNumber = StartNumber,
                CoupleCountryName = CoupleCountryName,
                Name = Name,
                Ranks = new List<decimal>(Ranks)
            };
            for(var i = 0; i < totalFinalists; i++)
            {
                result.Calculations.Add(0);
                result.Sums.Add(0);
                result.SkatingComments.Add(string.Empty);
            }
            return result;
        }
    }

    public class SkatingFinalRoundViewModel
    {
        public SkatingFinalRoundViewModel()
        {
            Rule9 = new List<SkatingFinalRoundRule9To11ViewModel>();
            Rule10 = new List<SkatingFinalRoundRule9To11ViewModel>();
            Rule11 = new List<SkatingFinalRoundRule9To11ViewModel>();
        }

        public ICollection<SkatingFinalRoundRule9To11ViewModel> Rule9 { get; set; }
        public ICollection<SkatingFinalRoundRule9To11ViewModel> Rule10 { get; set; }
        public ICollection<SkatingFinalRoundRule9To11ViewModel> Rule11 { get; set; }
    }

    public class SkatingFinalViewModel : ResultsBaseViewModel
    {
        public int FinalistsCount { get; set; }
        public SkatingFinalRoundViewModel Skating { get; set; }
        public ICollection<SkatingFinalDanceViewModel> Dances { get; set; }

        public SkatingFinalViewModel(ScrutinusContext context, int competitionId, int roundId)
        {
            // Single throws unless exactly one round has this id.
            var round = context.Rounds.Single(r => r.Id == roundId);
            AgeClassName = round.Competition.AgeGroup.AgeGroupName;

            // Set from the round's qualified entries, one per finalist couple.
            FinalistsCount = round.Qualifieds.Count;

            Id = round.Id;

            Dances = new List<SkatingFinalDanceViewModel>();
            Skating = new SkatingFinalRoundViewModel();
            Adjudicators = new List<AdjudicatorCharViewModel>();

            // Sorting by Sign sets the column order that each couple's Ranks follow below.
            foreach (var judge in round.Competition.GetJudges().OrderBy(j => j.Sign))
            {
                Adjudicators.Add(new AdjudicatorCharViewModel
                {
                    Char = judge.Sign,
                    Name = judge.NiceName,
                    JudgeId = judge.Id
                });
            }

            foreach (var danceRound in round.DancesInRound)
            {
                var danceVm = new SkatingFinalDanceViewModel
                {
                    Name = danceRound.Dance.DanceName,
                    Participants = new List<SkatingFinalDanceScoreViewModel>(),
                    DanceId = danceRound.Dance.Id
                };
                Dances.Add(danceVm);

                // Each dance gets its own score view model per qualified couple, so a couple
                // appears once in every dance.
                foreach (var qualified in round.Qualifieds)
                {
                    var participant = new SkatingFinalDanceScoreViewModel(qualified.Participant);
                    danceVm.Participants.Add(participant);

                    // This query is lazy and runs again for each adjudicator lookup below.
                    var markings = round.Markings
                        .Where(m => m.Dance.Id == danceRound.Dance.Id
                                    && m.Participant.Id == qualified.Participant.Id
                                    && m.Round.Id == roundId);



                    foreach (var charViewModel in Adjudicators.OrderBy(m => m.Char))
                    {
                        // SingleOrDefault throws if one sign has two markings for the same couple,
                        // dance and round.
                        var existingMarking = markings.SingleOrDefault(m => m.Judge.Sign == charViewModel.Char);

                        if (existingMarking != null)
                        {
                            participant.Ranks.Add(existingMarking);
                        }
                        else
                        {
                            // A missing mark is created with Mark 0, which HasAllMarks reads as
                            // not yet entered, so the grid always has one cell per adjudicator.
                            var marking = new Marking
                            {
                                Created = DateTime.Now,
                                Dance = danceRound.Dance,
                                Participant = context.Participants.Single(p => p.Id == participant.Id),
                                Round = round,
                                Judge = context.Officials.Single(o => o.Id == charViewModel.JudgeId),
                                Mark = 0
                            };
                            participant.Ranks.Add(marking);
                            // Each new marking is saved at once, so building this view model
                            // writes to the database. For example, 3 dances, 6 couples and 5
                            // judges with no marks give 90 inserts, each with its own SaveChanges.
                            context.Markings.Add(marking);
                            context.SaveChanges();
                        }
                    }
                }

            }
        }
    }
}
