// Loads a data folder of the scoring program (default: the data folder beside this example),
// prints its competitions, rounds and marks and writes the export file.
using System;
using System.IO;
using System.Linq;
using TPSModel;

class Program
{
    static void Main(string[] args)
    {
        string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "examples/TPSModel/data");
        var model = new Model(folder, null, folder, 1252);
        foreach (var c in model.Competitions)
        {
            Console.WriteLine("{0}: {1} ({2}, {3}, {4}), state {5}", c.Id, c.Title, c.Type, c.AgeGroup, c.StartClass, c.State);
            Console.WriteLine("  judges: {0}", string.Join(", ", c.Judges.Select(j => j.Offical == null ? "?" : j.Offical.Name)));
            foreach (var r in c.Rounds)
                Console.WriteLine("  {0}: {1}", r.Title, string.Join(", ", r.Qualified.Where(q => q != null).Select(q => q.Number)));
            foreach (var p in c.Couples)
                Console.WriteLine("  #{0} {1} {2} marks: {3}", p.Number, p.Couple.NiceName, p.State,
                    p.Results == null ? 0 : p.Results.Values.Sum(l => l.Sum(m => m.Value)));
        }
        string export = Path.Combine(Path.GetTempPath(), "tpsexport.txt");
        model.ExportTPSData(export);
        Console.WriteLine("export ({0}):", export);
        Console.Write(File.ReadAllText(export));
    }
}
