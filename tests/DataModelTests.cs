/*
 * Tests the data model against a fresh, seeded database file for each test. NewDatabase creates
 * and seeds the file, and AddCompetition adds a small competition to it. The tests then drive
 * importers, heats, stored parameters, the official list and display strings through that context.
 * Persistence checks dispose the first context and open a second one on the same file, so they see
 * only what SaveChanges or the save calls wrote. Asserts that depend on culture switch the thread
 * culture and restore it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using DataModel.Import;
using DataModel.ModelHelper;
using DataModel.Models;
using DataModel.ReportModels;
using General.Interfaces;
using Xunit;

namespace Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// Passed to every context the tests open, both when a file is created and when it is
        /// reopened.
        /// </summary>
        public const string InitialContent = "DataModel.InitialData.InitialContent.xml";

        /// <summary>
        /// Each call uses a new folder, so tests never share a database file. The path comes back
        /// through file so that a test can reopen it after disposing this context.
        /// </summary>
        public static ScrutinusContext NewDatabase(out string file)
        {
            file = Path.Combine(TestData.NewFolder(), "event.sdf");
            return new ScrutinusContext(file, InitialContent);
        }

        /// <summary>
        /// Progress sink for the importers that discards every report.
        /// </summary>
        private class NoProgress : IReportProgress
        {
            public void ReportStatus(string message, int progress, int max) { }
            public void RemoveStatusReport() { }
        }

        /// <summary>
        /// A competition "C1" with the first dances, one round of the given type, a judge, a
        /// chairman and participants numbered from 11; couple 1 is Anton Albers / Anna Arndt.
        /// </summary>
        public static Competition AddCompetition(ScrutinusContext context, int roundTypeId = 1, int couples = 3, int dances = 2)
        {
            // Every lookup is taken with First(), so this needs a database seeded with at least
            // one event, section, age group, class and competition type, as NewDatabase gives.
            var competition = new Competition
            {
                Title = "Adult D Standard", ExternalId = "C1", Event = context.Events.First(), Section = context.Sections.First(),
                AgeGroup = context.AgeGroups.First(), Class = context.Classes.First(), CompetitionType = context.CompetitionTypes.First(),
                Rounds = new List<Round>(), Participants = new List<Participant>(), Officials = new List<OfficialInCompetition>()
            };
            context.Competitions.Add(competition);
            var round = new Round { Number = 1, Competition = competition, RoundType = context.RoundTypes.Single(r => r.Id == roundTypeId) };
            competition.Rounds.Add(round);
            // Takes the dances whose Id is at most the dances argument, so the default of 2 gives
            // the seeded dances 1 and 2, which the heat test reads back as SW and TG. SortOrder
            // copies the Id.
            foreach (var dance in context.Dances.Where(d => d.Id <= dances).ToList())
                round.DancesInRound.Add(new DanceInRound { Dance = dance, Round = round, SortOrder = dance.Id });
            // Start numbers are 10 + i, so the default three couples get 11, 12 and 13. All
            // couples share the last names and MINs, and only couple 1 has the man's first name
            // Anton.
            for (int i = 1; i <= couples; i++)
            {
                var couple = new Couple { FirstMan = i == 1 ? "Anton" : "Man" + i, LastMan = "Albers", FirstWoman = "Anna", LastWoman = "Arndt", MINMan = "1", MINWoman = "2" };
                competition.Participants.Add(new Participant { Competition = competition, Couple = couple, Number = 10 + i });
            }
            // Role ids 1 and 2 must exist in the seed, since Single throws otherwise. The later
            // test expects only the official with role 1 back from GetJudges.
            foreach (var role in new[] { 1, 2 })
            {
                var official = new Official { Firstname = "Judge" + role, Lastname = "Jung", Sign = "A" + role };
                competition.Officials.Add(new OfficialInCompetition { Competition = competition, Official = official, Role = context.Roles.Single(r => r.Id == role) });
            }
            // Saving assigns the database ids, and the heat test needs them for round.Id.
            context.SaveChanges();
            return competition;
        }

        [Fact]
        public void NewFileIsCreatedSeededAndOpenedAgain()
        {
            string file;
            using (var context = NewDatabase(out file))
            {
                Assert.Equal(2, context.CompetitionRules.Count());
                Assert.Equal("Final", context.RoundTypes.Single(r => r.Id == 4).Name);
                Assert.Equal("GER", context.CountryCodes.Single(c => c.LongName == "Germany").IocCode);
                Assert.Equal("", context.Events.Single().Title);
                Assert.Equal(4, context.CompetitionTypes.Single(t => t.Federation == "WDSF").JudgingComponents.Count);
                context.Couples.Add(new Couple { FirstMan = "Anton", LastMan = "Albers", FirstWoman = "Anna", LastWoman = "Arndt" });
                context.SaveChanges();
            }
            // Reopening must not seed again: the single event and the couple saved above are still
            // the only ones.
            using (var context = new ScrutinusContext(file, InitialContent))
            {
                Assert.Equal("Albers", context.Couples.Single().LastMan);
                Assert.Single(context.Events);
            }
            // The constructor also accepts a connection string with a Data Source prefix and
            // reaches the same file.
            using (var context = new ScrutinusContext("Data Source=" + file, InitialContent))
            {
                Assert.Equal("Albers", context.Couples.Single().LastMan);
            }
        }
    
        /// <summary>
        /// Writes the lines to a fresh file whose name differs between calls only in its extension,
        /// so the factory picks the importer by that extension. The first competition is passed as
        /// the one the rows belong to where the format names none, as the .top case shows.
        /// </summary>
        private static List<ImportViewModel> Import(ScrutinusContext context, string extension, params string[] lines)
        {
            string file = Path.Combine(TestData.NewFolder(), "entries" + extension);
            File.WriteAllLines(file, lines);
            return FileImporterFactory.GetFileImporter(file, new NoProgress()).ImportFile(context, file, context.Competitions.First()).ToList();
        }

        [Fact]
        public void ImportersGiveRowsWithStateFlags()
        {
            string file;
            using (var context = NewDatabase(out file))
            {
                AddCompetition(context);
                // TPS: competition;register;x;x;names;country;region;MIN man_woman;number
                var rows = Import(context, ".tps",
                    "C1;1;x;x;Anton;Albers;Anna;Arndt;GER;NRW;1_2;21",
                    "C9;0;x;x;New;Man;New;Woman;GER;NRW;;x",
                    "C1;0;x;x;Hans-Peter;Meier;Anna;Schmidt;GER;NRW;3_4;22",
                    "short;line",
                    "C1;0;x;x;Eva;Ernst;Egon;Ernst;GER;NRW");
                // Five lines give three rows. The short line and the line that stops after the
                // region give none, while the line for the unknown C9 with number x still gives a
                // row. The first row, matching couple 1 with register 1, carries state 0; the C9
                // row combines the flags 1, 2, 4 and 16.
                Assert.Equal(new[] { 0, 1 + 2 + 4 + 16, 2 }, rows.Select(r => r.State).ToArray());
                Assert.True(rows[0].RegisterCouple);
                Assert.Equal(21, rows[0].Number);
                Assert.Equal("Man", rows[1].Couple.LastMan);
                Assert.Equal(new[] { "Hans-Peter", "Meier", "Anna", "Schmidt" }, new[] { rows[2].Couple.FirstMan, rows[2].Couple.LastMan, rows[2].Couple.FirstWoman, rows[2].Couple.LastWoman });

                // In the first .csv line both names come from one field split at the slash, and
                // both MINs from one field split at "and". The second line gives the four names in
                // separate fields. Both rows get state 2.
                rows = Import(context, ".csv", "C1;x;x;x;Max Muster / Erika Muster;;;;GER;NRW;1 and 2;;31", "C1;x;x;x;Hans-Peter;Meier;Anna;Schmidt;GER;NRW;3;4;32");
                Assert.Equal(new[] { 2, 2 }, rows.Select(r => r.State).ToArray());
                Assert.Equal(new[] { "Max", "Muster", "Erika", "GER", "NRW", "1", "2" }, new[] { rows[0].Couple.FirstMan, rows[0].Couple.LastMan, rows[0].Couple.FirstWoman, rows[0].Couple.Country, rows[0].Couple.Region, rows[0].Couple.MINMan, rows[0].Couple.MINWoman });
                Assert.Equal(new[] { "Hans-Peter", "Meier", "Schmidt" }, new[] { rows[1].Couple.FirstMan, rows[1].Couple.LastMan, rows[1].Couple.LastWoman });

                // Three lines give two rows. The quoted register field "1" still marks the first
                // couple for registering.
                rows = Import(context, ".dtv", "C1;x;\"1\";x;x;x;Anton;Albers;Anna;Arndt;GER;NRW;41", "C1;x;\";x;x;x;a;b;c;d;GER;NRW;42", "C1;x;1;x;x;x;a;b;c;d;GER;NRW");
                Assert.Equal(new[] { 0, 32 }, rows.Select(r => r.State).ToArray());
                Assert.True(rows[0].RegisterCouple);

                // A .top line names no competition, so each row gets the one passed to ImportFile.
                // A field made of a lone quote still gives a row, flagged 32, and letters such as
                // ü and ë and the trailing "!" in names are kept as written.
                rows = Import(context, ".top", "51;Anton;Albers;Anna;Arndt;GER", "52;Jürgen;Jäger;Zoë;Jäger!", "53;\";x;x;x");
                Assert.Equal(new[] { 1, 1 + 2, 32 }, rows.Select(r => r.State).ToArray());
                Assert.Equal(51, rows[0].Number);
                Assert.Equal("C1", rows[0].Competition.ExternalId);
                Assert.Equal(new[] { "Jürgen", "Jäger", "Zoë", "Jäger!" }, new[] { rows[1].Couple.FirstMan, rows[1].Couple.LastMan, rows[1].Couple.FirstWoman, rows[1].Couple.LastWoman });

                // The .dallas format is comma-separated with a header line, and the header gives
                // no row. The last column becomes the couple's ExternalId.
                rows = Import(context, ".dallas", "Number,First,Last,MIN,First,Last,MIN,Country,Id", "61,Eve,Ernst,100,Ida,Iser,101,AUT,W1");
                Assert.Equal(new object[] { 61, "W1", 2 }, new object[] { rows[0].Number, rows[0].Couple.ExternalId, rows[0].State });

                // A file type without an importer gives null instead of throwing.
                Assert.Null(FileImporterFactory.GetFileImporter("entries.xls", new NoProgress()));
            }
        }

        [Fact]
        public void WdsfImportCommitsNewCouplesAndParticipants()
        {
            string file;
            using (var context = NewDatabase(out file))
            {
                AddCompetition(context);
                string rows = Path.Combine(TestData.NewFolder(), "wdsf.csv");
                File.WriteAllLines(rows, new[]
                {
                    "C1;1;x;x;Anton;Albers;Anna;Arndt;GER;NRW;1_2;21",
                    "C1;1;x;x;Otto;Orth;Olga;Orth;AUT;W;10_11;22",
                    "C9;1;x;x;Paul;Pohl;Pia;Pohl;AUT;W;12_13;23",
                    "",
                    "C1;1;x;x;Rolf;Roth"
                });
                string error = null;
                // Line numbers in the error text are one-based, and messages are joined with CRLF.
                // The empty fourth line gets no message, while the C9 line and the six-field line
                // are reported. Among the two valid C1 lines, the first of which matches couple 1
                // of AddCompetition, the counts expect one new and one existing item.
                var import = new ImportWDSF(context).Import(rows, ref error);
                Assert.Equal(new[] { 4, 1, 1 }, new[] { import.TotalItems, import.NewItems, import.ExistingItems });
                Assert.Equal("Line 3: unknown competition C9\r\nLine 5: fewer than 12 fields\r\n", error);
                // Commit persists the import. The reopened file holds the three participants of
                // AddCompetition plus 21 and 22, five in all, and Otto's MIN pair 10_11 is split
                // so that the woman gets 11.
                Assert.True(new ImportWDSF(context).Commit(import, ref error));
            }
            using (var context = new ScrutinusContext(file, InitialContent))
            {
                var otto = context.Participants.Single(p => p.Number == 22);
                Assert.Equal(new[] { "Orth", "11", "C1" }, new[] { otto.Couple.LastMan, otto.Couple.MINWoman, otto.Competition.ExternalId });
                Assert.Equal(5, context.Participants.Count());
            }
        }

        [Fact]
        public void HeatsAreSavedAndReadBackPerDance()
        {
            string file;
            using (var context = NewDatabase(out file))
            {
                var competition = AddCompetition(context);
                var round = competition.Rounds.Single();
                // Ordered by number, p[0], p[1] and p[2] are 11, 12 and 13.
                var p = competition.Participants.OrderBy(x => x.Number).ToList();
                // SW gets two heats, the first listed as 13 then 11. The All Dances entry supplies
                // the heat for the dance that has no entry of its own, which reads back below as
                // TG.
                HeatsHelper.SaveHeats(context, new Dictionary<string, List<List<Participant>>>
                {
                    { "SW", new List<List<Participant>> { new List<Participant> { p[2], p[0] }, new List<Participant> { p[1] } } },
                    { "All Dances", new List<List<Participant>> { new List<Participant> { p[0], p[1], p[2] } } }
                }, round.DancesInRound, round.Id);
                // Heats come back per dance in the order SW, TG. The heat saved as 13, 11 returns
                // as 11, 13, and TG holds one heat of all three couples.
                var heats = HeatsHelper.GetHeats(context, round.Id);
                Assert.Equal(new[] { "SW", "TG" }, heats.Keys.Select(d => d.Dance.ShortName).ToArray());
                Assert.Equal(new[] { 11, 13 }, heats.Values.First()[0].Select(x => x.Number).ToArray());
                Assert.Equal(12, heats.Values.First()[1].Single().Number);
                Assert.Equal(3, heats.Values.Last().Single().Count);
            }
        }

        /// <summary>
        /// Marked Serializable because parameters are stored in serialized form; reading one back
        /// as another type throws SerializationException below.
        /// </summary>
        [Serializable]
        public class Setting
        {
            public string Text;
        }

        [Fact]
        public void ParametersRoundTripAndMissingOnesGiveTheDefault()
        {
            string file;
            using (var context = NewDatabase(out file))
            {
                context.SetParameter("printer", new Setting { Text = "Judges" });
                // Setting the same name twice replaces the value: after reopening, printer reads
                // Office and only two parameters exist.
                context.SetParameter("printer", new Setting { Text = "Office" });
                Assert.Equal(42, context.GetParameter("missing", 42));
                // A listener of a view, which cannot be serialized, is not stored with the official.
                var official = new Official { Firstname = "Rita" };
                // The lambda captures this, an instance of a class that has no Serializable
                // attribute, so the delegate itself could not be written with the official.
                official.PropertyChanged += (sender, e) => Assert.NotNull(this);
                context.SetParameter("official", official);
            }
            using (var context = new ScrutinusContext(file, InitialContent))
            {
                Assert.Equal("Office", context.GetParameter<Setting>("printer").Text);
                Assert.Equal(2, context.Parameters.Count());
                var official = context.GetParameter<Official>("official");
                // The read-back official still accepts model errors and returns them through
                // GetErrors.
                official.AddModelError("Sign", "missing");
                Assert.Equal(new[] { "Rita", "missing" }, new[] { official.Firstname, official.GetErrors("Sign").Cast<string>().Single() });
                // Only the type asked for, and what its fields hold, is read back.
                Assert.Throws<SerializationException>(() => context.GetParameter<Official>("printer"));
            }
        }

        [Fact]
        public void OfficialDbIsKeptInTheRegistry()
        {
            // A MIN new to each run, removed again at the end, so a rerun cannot find an old entry.
            string file, min = Guid.NewGuid().ToString();
            using (var context = NewDatabase(out file))
            {
                // SaveOfficialDb persists the list beyond this context. The second context must
                // find exactly one entry with this MIN, since Single throws on none or several.
                context.OfficialDb.Add(new SerialiazableOfficial { FirstName = "Rita", LastName = "Richter", Min = min });
                context.SaveOfficialDb();
            }
            using (var context = new ScrutinusContext(file, InitialContent))
            {
                var saved = context.OfficialDb.Single(o => o.Min == min);
                // Removing the entry and saving again leaves the stored list as it was before the
                // test.
                context.OfficialDb.Remove(saved);
                context.SaveOfficialDb();
            }
        }

        [Fact]
        public void NamesStatesJudgesDancesAndSampleHeats()
        {
            string file;
            using (var context = NewDatabase(out file))
            {
                var competition = AddCompetition(context);
                var first = competition.Rounds.Single();
                // The redance round has Number 2, but the names asserted below do not count it as
                // a round.
                var redance = new Round { Number = 2, Competition = competition, RoundType = context.RoundTypes.Single(r => r.Id == 2), IsRedanceRound = true };
                var second = new Round { Number = 3, Competition = competition, RoundType = context.RoundTypes.Single(r => r.Id == 1) };
                var final = new Round { Number = 4, Competition = competition, RoundType = context.RoundTypes.Single(r => r.Id == 4) };
                var culture = Thread.CurrentThread.CurrentCulture;
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    // A round without a round type is added while names are read, then removed.
                    // With it present, second, which is not yet in the list, reads 3. Round.
                    competition.Rounds.Add(new Round { Number = 5, Competition = competition });
                    Assert.Equal(new[] { "1. Round", "3. Round", "1" }, new[] { first.Name, second.Name, first.WdsfName });
                    competition.Rounds.Remove(competition.Rounds.Last());
                    foreach (var r in new[] { redance, second, final }) competition.Rounds.Add(r);
                    // Once redance, second and final are in the list, second reads 2. Round, so
                    // the redance before it is not counted.
                    Assert.Equal(new[] { "1. Round", "Redance", "2. Round", "Final" }, new[] { first.Name, redance.Name, second.Name, final.Name });
                    Assert.Equal(new[] { "1", "R", "2", "F" }, new[] { first.WdsfName, redance.WdsfName, second.WdsfName, final.WdsfName });
                    // Under de-DE the same rounds take German names, and the redance keeps its
                    // name.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    Assert.Equal(new[] { "1. Vorrunde", "Redance", "1. Zwischenrunde", "Finale" }, new[] { first.Name, redance.Name, second.Name, final.Name });
                }
                finally
                {
                    // CurrentCulture belongs to the thread, which the test runner may reuse, so
                    // the finally block restores it even when an assert fails.
                    Thread.CurrentThread.CurrentCulture = culture;
                }

                // An excused participant shows Excused both as state and as place, and Star 2
                // shows as two asterisks.
                var participant = new Participant { State = CoupleState.Excused, Star = 2 };
                Assert.Equal(new[] { "Excused", "Excused", "**" }, new[] { participant.StateString, participant.Place, participant.StarString });
                participant.PlaceFrom = 3;
                participant.PlaceTo = 5;
                participant.Star = 0;
                participant.IsWinnerCouple = true;
                // With a place range 3 to 5, Place reads 3.-5.; with Star 0 and IsWinnerCouple
                // set, StarString reads Winner.
                Assert.Equal(new[] { "3.-5.", "Winner" }, new[] { participant.Place, participant.StarString });

                // Of the two officials AddCompetition adds, only the one with role 1 is returned
                // as a judge.
                Assert.Equal("Judge1", competition.GetJudges().Single().Firstname);
                // Dance template 3 of the seed gives these four dances in this order.
                Assert.Equal(new[] { "SW", "TG", "SF", "QS" }, context.DanceTemplates.Single(t => t.Id == 3).GetDances(context).Select(d => d.ShortName).ToArray());
                // Sample heats are built from the context alone. The third heat has 28 in P1 and
                // an empty P3.
                var heats = Heat.GenerateSampleData(context);
                Assert.Equal(9, heats.Count);
                Assert.Equal(new[] { "28", "" }, new[] { heats[2].P1, heats[2].P3 });
            }
        }
    }
}
