/*
 * Checks how the model loads, copies, saves and exports a competition's data files, and how its
 * field splitter works. All the expected values depend on the fixed content of the prepared test
 * folder. Every test builds the model with that folder as first and third argument and code page
 * 1252. xUnit creates a new class instance for each test, so each test gets its own folder from
 * TestData.NewFolder. Tests that overwrite or delete data files therefore do not affect one
 * another.
 */
using System.IO;
using System.Linq;
using TPSModel;
using TPSModel.Enumerations;
using Xunit;

namespace Tests
{
    public class TPSModelTests
    {
        private readonly string folder = TestData.NewFolder("tpsdata");

        [Fact]
        public void LoadsCouplesOfficialsAndCompetitions()
        {
            // A null second argument means no work folder. The copy-mode test shows that a
            // non-null one receives copies of the data files.
            var model = new Model(folder, null, folder, 1252);
            Assert.Equal(3, model.Couples.Count);
            Assert.Equal(3, model.Officals.Count);
            // Single also asserts that the prepared data holds exactly one competition.
            var c = model.Competitions.Single();
            Assert.Equal("1. Round", c.State);
            Assert.Equal("12345", c.WDSF_Id);
            Assert.Equal("Single competition", c.Type);
            Assert.Equal("Hgr", c.AgeGroupGerman);
            Assert.Equal(new[] { "Adam Ahrens", "Boris Bauer" }, c.Judges.Select(j => j.Offical.Name));
            Assert.Equal(new[] { "Chairman", "Scrutineer" }, c.Officals.Select(o => o.Role));
            var round = c.Rounds.Single();
            Assert.Equal(RoundType.Qualification, round.Type);
            Assert.Equal(2, round.Couples["LW"].Count);
            Assert.Equal(new[] { 11, 12, 13 }, round.Qualified.Select(q => q.Number));
            // The order follows the competition's couple list. Each couple has a different state,
            // so each state read from the data is checked.
            Assert.Equal(new[] { CoupleState.Dancing, CoupleState.Excused, CoupleState.Missing }, c.Couples.Select(p => p.State).ToArray());
            Assert.Equal(3, c.Couples[0].Results["1"].Count);
            Assert.True(c.CheckinAllowed);
            Assert.False(c.TPSAllowed);

            // The competition was loaded before this line, yet its Type text changes with the
            // model's language.
            model.Language = Model.Languages.German;
            Assert.Equal("Einzelwettbewerb", c.Type);
        }

        [Fact]
        public void CopyModeCopiesTheDataFilesIntoTheWorkFolder()
        {
            string work = TestData.NewFolder();
            File.WriteAllText(Path.Combine(work, "old.txt"), "x");
            // Copy mode empties the work folder first: the stray file is gone while a data file
            // has arrived.
            var model = new Model(folder, work, folder, 1252);
            Assert.False(File.Exists(Path.Combine(work, "old.txt")));
            Assert.True(File.Exists(Path.Combine(work, "0001Sl.dat")));
        }

        [Fact]
        public void SaveStartListWritesTheChangedStatesAndReadsBack()
        {
            var model = new Model(folder, null, folder, 1252);
            var c = model.Competitions[0];
            c.Couples[0].State = CoupleState.Missing;
            c.Couples[2].State = CoupleState.Dancing;
            // Saving writes one new file matching this pattern into the data folder.
            c.SaveStartList();
            Assert.Single(Directory.GetFiles(folder, "Touch.TuStl.0001.*.dat"));

            // A second model reads the files again, so the changed states must have been written
            // and not only kept in memory. The middle couple stays Excused.
            var reloaded = new Model(folder, null, folder, 1252).Competitions[0];
            Assert.Equal(new[] { CoupleState.Missing, CoupleState.Excused, CoupleState.Dancing }, reloaded.Couples.Select(p => p.State).ToArray());
            // The reloaded raw field 9 holds "V;1" as a single value, so the semicolon inside the
            // quotes did not split it.
            Assert.Equal("V;1", reloaded.Couples[0].RawData[9]);
            Assert.Equal(new[] { "1", "3", "" }, reloaded.Couples.Select(p => p.LastRound));
        }

        [Fact]
        public void ExportsDancingAndExcusedCouplesAndRereadsAllowedStates()
        {
            var model = new Model(folder, null, folder, 1252);
            string file = Path.Combine(folder, "export.txt");
            // Only the Dancing and Excused couples, numbers 11 and 12, are exported; the Missing
            // couple 13 is left out. The second field is 1 for the Dancing couple and 0 for the
            // Excused one.
            model.ExportTPSData(file);
            Assert.Equal(new[]
            {
                "12345;1;HGR;D;Anton;Albers;Anna;Arndt;GER;;1001_1002;11",
                "12345;0;HGR;D;Bernd;Brandt;Berta;Busch;AUT;;2001_2002;12"
            }, File.ReadAllLines(file));

            // The control file is rewritten with .F. in field 8 and .T. in field 10. After
            // UpdateAllowedStates both flags follow it, so they are reread from the file rather
            // than kept from loading.
            File.WriteAllText(Path.Combine(folder, "0001TdCtrl.dat"), "x;x;x;x;x;x;x;x;.F.;x;.T.");
            model.UpdateAllowedStates();
            Assert.False(model.Competitions[0].CheckinAllowed);
            Assert.True(model.Competitions[0].TPSAllowed);
        }

        [Fact]
        public void CheckinListPairsTheCoupleWithEachCompetition()
        {
            var model = new Model(folder, null, folder, 1252);
            // Each competition is paired with its own couple entry for the model couple given;
            // model couple 1 appears as number 12.
            var list = new CheckinCompetitionList(model.Competitions, model.Couples[1]);
            Assert.Equal(12, list.Single().Competitor.Number);
            // A couple whose Id matches none still yields one entry per competition, with a null
            // Competitor.
            var stranger = new Couple { Id = 999 };
            Assert.Null(new CheckinCompetitionList(model.Competitions, stranger).Single().Competitor);
        }

        [Fact]
        public void SplitterKeepsSeparatorsInsideQuotes()
        {
            // A quoted field keeps its semicolon and loses its quotes. An empty line gives one
            // empty field, and a lone separator gives two.
            Assert.Equal(new[] { "a", "b;c", "d" }, Model.TPSSplitter("a;\"b;c\";d"));
            Assert.Equal(new[] { "" }, Model.TPSSplitter(""));
            Assert.Equal(new[] { "", "" }, Model.TPSSplitter(";"));
        }

        [Fact]
        public void LoadsWithoutTheOfficialsFile()
        {
            // Without the officials file, loading still succeeds. The two judges stay, each with a
            // null Offical, and the results still load.
            File.Delete(Path.Combine(folder, "_VaFu.dat"));
            var c = new Model(folder, null, folder, 1252).Competitions.Single();
            Assert.Equal(new Offical[2], c.Judges.Select(j => j.Offical));
            Assert.Equal(3, c.Couples[0].Results["1"].Count);
        }

        [Fact]
        public void FinalStateLoadsTheFinalistsAndNumericMarks()
        {
            // Four data files are overwritten so the competition loads in its final state, with
            // couples 11 and 12 on the start list.
            File.WriteAllText(Path.Combine(folder, "0001Ckp.dat"), "1;V;\n1;E;\n");
            File.WriteAllText(Path.Combine(folder, "0001Sl.dat"), "101;11;x;x;x;x;-;0;x;E;;x;x;;\n102;12;x;x;x;x;-;0;x;\"V;1\";;x;x;;\n");
            File.WriteAllText(Path.Combine(folder, "0001WtE1.dat"), "101;x;1;AA;\"1;2\"\n");
            File.WriteAllText(Path.Combine(folder, "0001WtV1.dat"), "101;x;1;AA;\"2;X\"\n");
            var c = new Model(folder, null, folder, 1252).Competitions[0];
            Assert.Equal("Final", c.State);
            var final = c.Rounds.Last();
            Assert.Equal(RoundType.Final, final.Type);
            Assert.Equal(new[] { 11 }, final.Qualified.Select(q => q.Number));
            var results = c.Couples[0].Results;
            // The quoted marks "1;2" come back as the numbers 1 and 2 under key F.
            Assert.Equal(new[] { 1, 2 }, results["F"].Select(m => m.Value));
            Assert.Equal("TG", results["1"].Single().Dance);
        }
    }
}
