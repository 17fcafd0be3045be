// Creates a database file (first argument, default a new file in the temp folder) with a
// competition "C1", imports an entries file (second argument, default entries.csv beside this
// example) and prints the participants.
using System;
using System.IO;
using System.Linq;
using DataModel.Import;
using DataModel.Models;

class Program
{
    static void Main(string[] args)
    {
        // Without arguments the database is a new file with a random name in the temp folder, so
        // each such run starts empty.
        string database = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sdf"));
        // A relative default is resolved against the current directory, so without arguments the
        // example must run from the repository root.
        string entries = Path.GetFullPath(args.Length > 1 ? args[1] : "examples/DataModel/entries.csv");
        using (var context = new ScrutinusContext(database, "DataModel.InitialData.InitialContent.xml"))
        {
            // C1 is added only when missing, so a rerun on the same database adds no second copy;
            // First throws if the initial content left any of these tables empty.
            if (!context.Competitions.Any(c => c.ExternalId == "C1"))
            {
                context.Competitions.Add(new Competition
                {
                    Title = "Adult D Standard", ExternalId = "C1", Event = context.Events.First(), Section = context.Sections.First(),
                    AgeGroup = context.AgeGroups.First(), Class = context.Classes.First(), CompetitionType = context.CompetitionTypes.First()
                });
                context.SaveChanges();
            }
            string error = null;
            var import = new ImportWDSF(context);
            // Import only checks the rows and reports counts, filling error by reference; nothing
            // is written until Commit.
            var check = import.Import(entries, ref error);
            Console.WriteLine("{0} rows, {1} new couples, {2} known couples", check.TotalItems, check.NewItems, check.ExistingItems);
            if (error != null) Console.Write(error);
            // Commit runs even when Import set an error, and returns false with its own error
            // text.
            if (!import.Commit(check, ref error)) Console.WriteLine(error);
            Console.WriteLine("database {0}:", database);
            foreach (var p in context.Participants.OrderBy(p => p.Number))
                Console.WriteLine("  {0} {1} ({2})", p.Competition.ExternalId, p.NiceNameWithNumber, p.StateString);
        }
    }
}
