using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataModel.Models;
using General;
using General.Razor;
using General.Rules.PointCalculation;
using General.Rules.Skating;
using General.Rules.Skating.ViewModels;
using General.WdsfApi;
using Helpers;
using Wdsf.Api.Client;
using Wdsf.Api.Client.Models;
using Xunit;
using Round = DataModel.Models.Round;

namespace Tests
{
    public class RulesTests
    {
        /// <summary>
        /// One final dance; marks[c] are couple c's places from each judge.
        /// </summary>
        private static decimal[] PlacesForDance(params int[][] marks)
        {
            var dance = new SkatingFinalDanceViewModel();
            for (int c = 0; c < marks.Length; c++)
            {
                var couple = new SkatingFinalDanceScoreViewModel { StartNumber = c + 1 };
                foreach (var mark in marks[c]) couple.Ranks.Add(new Marking { Mark = mark });
                dance.Participants.Add(couple);
            }
            CompetitionRules.CalculatePlacesForDance(dance, marks[0].Length);
            return dance.Participants.Select(p => p.Rank).ToArray();
        }

        [Fact]
        public void Rule5MajorityPlacesEachCouple()
        {
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, PlacesForDance(
                new[] { 1, 1, 1, 2, 2 }, new[] { 2, 2, 2, 1, 1 }, new[] { 3, 3, 3, 3, 4 }, new[] { 4, 4, 4, 4, 3 }));
        }

        [Fact]
        public void Rule6LargerMajorityWins()
        {
            // No couple has three firsts; at "2nd or better" the first couple has 5 marks, the
            // second 4.
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, PlacesForDance(
                new[] { 1, 1, 2, 2, 2 }, new[] { 2, 2, 1, 1, 3 }, new[] { 3, 4, 3, 4, 1 }, new[] { 4, 3, 4, 3, 4 }));
        }

        [Fact]
        public void Rule7LowerSumWinsAndFullTieSharesThePlaces()
        {
            // Five judges: couples 1 and 2 both reach the majority of 3 at "2nd or better", with
            // sums 5 and 4.
            Assert.Equal(new[] { 2m, 1m, 3m, 4m }, PlacesForDance(
                new[] { 2, 2, 1, 3, 4 }, new[] { 1, 1, 2, 4, 3 }, new[] { 3, 4, 3, 1, 2 }, new[] { 4, 3, 4, 2, 1 }));
            Assert.Equal(new[] { 1.5m, 1.5m }, PlacesForDance(new[] { 1, 2 }, new[] { 2, 1 }));
            // Six judges: three firsts are no majority, so the first place goes by "2nd or better".
            Assert.Equal(new[] { 2m, 1m, 3m }, PlacesForDance(
                new[] { 1, 1, 1, 3, 3, 3 }, new[] { 2, 2, 2, 2, 1, 1 }, new[] { 3, 3, 3, 1, 2, 2 }));
        }

        private class NoStatus : IStatusReporter
        {
            public void ReportStatus(string message, int progress, int max) { }
        }

        /// <summary>
        /// A final (or round) with judgeCount judges; places[c][d * judgeCount + j] is couple c's
        /// mark in dance d from judge j. The marks of the last couple in the last dance are left
        /// out when leaveOneOut is set.
        /// </summary>
        private static Round AddFinal(ScrutinusContext context, int[][] places, bool leaveOneOut = false, int roundTypeId = 4, int judgeCount = 1)
        {
            var competition = DataModelTests.AddCompetition(context, roundTypeId, places.Length, places[0].Length / judgeCount);
            for (int j = 1; j < judgeCount; j++)
                competition.Officials.Add(new OfficialInCompetition { Competition = competition, Official = new Official { Firstname = "Judge", Lastname = "Jung", Sign = "B" + j }, Role = context.Roles.Single(r => r.Id == 1) });
            var round = competition.Rounds.Single();
            var judges = competition.GetJudges().OrderBy(j => j.Sign).ToList();
            var couples = competition.Participants.OrderBy(p => p.Number).ToList();
            for (int c = 0; c < places.Length; c++)
            {
                round.Qualifieds.Add(new Qualified { Participant = couples[c], Round = round });
                foreach (var dance in round.DancesInRound.OrderBy(d => d.SortOrder))
                {
                    if (leaveOneOut && c == places.Length - 1 && dance.SortOrder == places[0].Length) continue;
                    for (int j = 0; j < judgeCount; j++)
                        round.Markings.Add(new Marking { Participant = couples[c], Round = round, Dance = dance.Dance, Judge = judges[j], Mark = places[c][(dance.SortOrder - 1) * judgeCount + j], MarkA = 1, MarkB = 2, MarkC = 3, MarkD = 4, MarkingComponent = 2, Mark20 = 8.5 });
                }
            }
            context.SaveChanges();
            return round;
        }

        private static int[] SkatingFinal(int[][] places, int judgeCount = 1)
        {
            string file;
            using (var context = DataModelTests.NewDatabase(out file))
            {
                var round = AddFinal(context, places, false, 4, judgeCount);
                var model = new SkatingFinalViewModel(context, round.Competition.Id, round.Id);
                foreach (var dance in model.Dances) CompetitionRules.CalculatePlacesForDance(dance, model.Adjudicators.Count);
                CompetitionRules.SkatingFinalRound(model, model.Adjudicators.Count);
                return model.Skating.Rule9.OrderBy(f => f.StartNumber).Select(f => f.Rank).ToArray();
            }
        }

        [Fact]
        public void FinalOverAllDancesResolvesTiesByRules9And10a()
        {
            // Sums 3, 9, 9, 11, 13: the 9s are split by the count of 2nd places or better.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, SkatingFinal(new[]
            {
                new[] { 1, 1, 1 }, new[] { 2, 2, 5 }, new[] { 3, 3, 3 }, new[] { 4, 5, 2 }, new[] { 5, 4, 4 }
            }));
        }

        [Fact]
        public void FinalOverAllDancesResolvesTiesByRules10bAnd11()
        {
            // Couples 2 and 3: sum 11, two places of 2nd or better each, with sums 3 and 4.
            Assert.Equal(new[] { 1, 2, 3, 4 }, SkatingFinal(new[]
            {
                new[] { 2, 1, 1, 1 }, new[] { 1, 2, 4, 4 }, new[] { 3, 4, 2, 2 }, new[] { 4, 3, 3, 3 }
            }));
            // Two dances, five judges: each couple wins one dance, so rules 10a and 10b tie them;
            // rule 11 counts 7 first places against 3 over all ten marks.
            Assert.Equal(new[] { 1, 2 }, SkatingFinal(new[]
            {
                new[] { 1, 1, 1, 1, 1, 2, 2, 2, 1, 1 }, new[] { 2, 2, 2, 2, 2, 1, 1, 1, 2, 2 }
            }, 5));
            // Two dances, three judges: 3 of 6 firsts are no majority; at "2nd or better" the
            // second couple has 5 marks against 4.
            Assert.Equal(new[] { 2, 1, 3 }, SkatingFinal(new[]
            {
                new[] { 1, 1, 3, 2, 3, 1 }, new[] { 2, 2, 2, 1, 1, 3 }, new[] { 3, 3, 1, 3, 2, 2 }
            }, 3));
            // Three couples tied through rule 10; rule 11 gives the first two 7 marks of 2nd or
            // better each and the third 4, so the first two share place 1 and the third is 3rd.
            Assert.Equal(new[] { 1, 1, 3 }, SkatingFinal(new[]
            {
                new[] { 1, 1, 2, 3, 2, 2, 2, 3, 1 }, new[] { 2, 2, 1, 1, 1, 3, 3, 2, 2 }, new[] { 3, 3, 3, 2, 3, 1, 1, 1, 3 }
            }, 3));
        }

        [Fact]
        public void FinalKeepsTheRule10PlacesWhenAnotherTieGoesToRule11()
        {
            // Start numbers 47, 42, 45, 41 with dances SW, TG, VW: sums 6, 6, 9, 9; 45 ahead of 41
            // by rule 10a, 47 ahead of 42 by rule 11 (11 against 9 marks of 2nd or better).
            Assert.Equal(new[] { 1, 2, 3, 4 }, SkatingFinal(new[]
            {
                new[] { 1, 1, 1, 2, 2, 3, 3, 2, 3, 1, 2, 2, 3, 1, 2 },
                new[] { 2, 2, 3, 1, 1, 1, 1, 1, 2, 3, 3, 3, 2, 3, 4 },
                new[] { 3, 3, 2, 3, 4, 2, 2, 3, 1, 2, 4, 4, 4, 4, 3 },
                new[] { 4, 4, 4, 4, 3, 4, 4, 4, 4, 4, 1, 1, 1, 2, 1 }
            }, 5));
        }

        [Fact]
        public void FinalViewModelCreatesMissingMarksAsZero()
        {
            string file;
            using (var context = DataModelTests.NewDatabase(out file))
            {
                var round = AddFinal(context, new[] { new[] { 1, 1 }, new[] { 2, 2 } }, true);
                var model = new SkatingFinalViewModel(context, round.Competition.Id, round.Id);
                Assert.Equal(new[] { true, false }, model.Dances.Select(d => d.HasAllMarks()).ToArray());
                Assert.Equal(4, context.Markings.Count());
                Assert.Equal(0, context.Markings.ToList().Last().Mark);
            }
        }

        [Fact]
        public void DtvPointsCountTheFinalistsBehind()
        {
            var adult = new AgeGroup { OrderWhenCombined = 1 };
            var senior = new AgeGroup { OrderWhenCombined = 2 };
            var d = new Class { Id = 1, OrderWhenCombined = 1 };
            var c = new Class { Id = 2, OrderWhenCombined = 2 };
            Func<int, AgeGroup, Class, Participant> finalist = (place, age, cls) => new Participant { PlaceFrom = place, PlaceTo = place, State = CoupleState.Final, AgeGroup = age, Class = cls };

            var plain = new[] { finalist(1, adult, d), finalist(2, adult, d), finalist(3, adult, d), new Participant { PlaceFrom = 4, State = CoupleState.DroppedOut, AgeGroup = adult, Class = d } };
            var dtv = new Competition { CompetitionType = new CompetitionType { Federation = "DTV" } };
            PointCalculatorFactory.GetCalculator(dtv).CalculatePoints(plain);
            Assert.Equal(new int?[] { 2, 1, 0, null }, plain.Select(p => p.RankingPoints).ToArray());
            var wdsf = new[] { finalist(1, adult, d), finalist(2, adult, d) };
            PointCalculatorFactory.GetCalculator(new Competition { CompetitionType = new CompetitionType { Federation = "WDSF" } }).CalculatePoints(wdsf);
            Assert.Equal(new int?[] { 0, 0 }, wdsf.Select(p => p.RankingPoints).ToArray());

            // Combined age groups: the first age group counts only its own couples.
            var ages = new[] { finalist(1, senior, d), finalist(2, adult, d), finalist(3, senior, d), finalist(4, adult, d) };
            new DTVPointCalculator().CalculatePoints(ages);
            Assert.Equal(new int?[] { 3, 1, 1, 0 }, ages.Select(p => p.RankingPoints).ToArray());

            // Combined classes: the first class counts everyone, the others their own class.
            var classes = new[] { finalist(1, adult, c), finalist(2, adult, d), finalist(3, adult, c), finalist(4, adult, d) };
            new DTVPointCalculator().CalculatePoints(classes);
            Assert.Equal(new int?[] { 1, 2, 0, 0 }, classes.Select(p => p.RankingPoints).ToArray());

            // A finalist without a class gets no points, and the others still get theirs.
            var noClass = new[] { finalist(1, adult, d), finalist(2, adult, null), finalist(3, adult, d) };
            new DTVPointCalculator().CalculatePoints(noClass);
            Assert.Equal(new int?[] { 2, null, 0 }, noClass.Select(p => p.RankingPoints).ToArray());
        }

        [Fact]
        public void WdsfResultsAreRegisteredAndSent()
        {
            string file;
            using (var context = DataModelTests.NewDatabase(out file))
            {
                // An official of no competition, so that officials and their entries differ in id.
                context.Officials.Add(new Official { Firstname = "Other", Lastname = "Official", Sign = "Z" });
                context.SaveChanges();
                // Couple 12 has no marking in the second dance.
                var round = AddFinal(context, new[] { new[] { 1, 2 }, new[] { 2, 1 } }, true, 1);
                var client = new Client();
                var sender = new WdsfResultSender(client, context, new NoStatus());
                Assert.Contains("not numeric", sender.SendResult(round.Id));
                Assert.Empty(client.GetCoupleParticipants(0));

                round.Competition.ExternalId = "4711";
                context.SaveChanges();
                var scores = new Dictionary<MarkingTypes, Func<Score, object>>
                {
                    { MarkingTypes.MarkForCouple, s => ((MarkScore)s).IsSet },
                    { MarkingTypes.Dance_PCMC, s => { var v = (OnScaleScore)s; return new[] { v.PB, v.MM, v.PS, v.CP }.Sum(); } },
                    { MarkingTypes.Final_TQMMCPPS, s => ((OnScale2Score)s).MM }
                };
                foreach (var type in scores.Keys)
                {
                    round.MarksInputType = type;
                    new WdsfResultSender(client, context, new NoStatus()).SendResult(round.Id);
                    var couples = client.GetCoupleParticipants(4711);
                    Assert.Equal(new[] { "11", "12" }, couples.Select(p => p.StartNumber).OrderBy(n => n).ToArray());
                    var result = client.GetCoupleParticipant(couples.Single(p => p.StartNumber == "11").Id);
                    var wdsfRound = result.Rounds.Single();
                    Assert.Equal("1", wdsfRound.Name);
                    Assert.Equal(new[] { "Slow Waltz", "Tango" }, wdsfRound.Dances.Select(x => x.Name).ToArray());
                    var judgeId = int.Parse(round.Competition.Officials.Single(o => o.Role.Id == 1).ExternalId);
                    Assert.Equal(judgeId, wdsfRound.Dances[1].Scores.Single().OfficialId);
                    Assert.Equal(type == MarkingTypes.MarkForCouple ? (object)true : type == MarkingTypes.Dance_PCMC ? 10m : (object)8.5m, scores[type](wdsfRound.Dances[1].Scores.Single()));
                    var missing = client.GetCoupleParticipant(couples.Single(p => p.StartNumber == "12").Id).Rounds.Single().Dances[1];
                    Assert.Equal(type == MarkingTypes.MarkForCouple ? 1 : 0, missing.Scores.Count);
                }
                Assert.Equal("Adjudicator", client.Get<OfficialDetail>(new Uri("memory://wdsf/official/" + round.Competition.Officials.Single(o => o.Role.Id == 1).ExternalId)).Task);
                // A judge without a WDSF id gives no scores; the rest is still sent.
                round.Competition.Officials.Single(o => o.Role.Id == 1).ExternalId = "";
                context.SaveChanges();
                new WdsfResultSender(client, context, new NoStatus()).SendResult(round.Id);
                Assert.Empty(client.GetCoupleParticipant(client.GetCoupleParticipants(4711).Single(p => p.StartNumber == "11").Id).Rounds.Single().Dances[1].Scores);
            }
        }

        [Fact]
        public void TemplatesRenderModelsAndBadOnesDoNotCompile()
        {
            string folder = TestData.NewFolder();
            File.WriteAllText(Path.Combine(folder, "report.cshtml"), "<h1>@(((Competition)Model).Title)</h1>@foreach (var p in ((Competition)Model).Participants) {<p>@p.Number</p>}");
            File.WriteAllText(Path.Combine(folder, "broken.cshtml"), "<h1>@(Model.NoSuchThing)</h1>");
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try
            {
                var competition = new Competition { Title = "Adult D Standard", Participants = new List<Participant> { new Participant { Number = 11 }, new Participant { Number = 12 } } };
                var engine = new TransformTemplateEngine(Path.Combine(folder, "report.cshtml"));
                Assert.Equal("<h1>Adult D Standard</h1><p>11</p><p>12</p>", engine.Process(competition));
                Assert.Null(new TransformTemplateEngine("broken.cshtml").CurrentTemplate);
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }

        [Fact]
        public void Md5AndPathValues()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SecurityHelper.CalculateMd5Hash("abc"));
            var participant = new Participant { Number = 7, Couple = new Couple { LastMan = "Albers" } };
            Assert.Equal("Albers", ReflectionHelper.GetPathValue(participant, "Couple.LastMan"));
            Assert.Equal("7", ReflectionHelper.GetPathValue(participant, "Number"));
            Assert.Null(ReflectionHelper.GetPathValue(participant, "Competition.Title"));
        }
    }
}
