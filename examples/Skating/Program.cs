// Computes a skating final from the judges' places in a small file (first argument, default
// final.txt beside this example: "dance;start number;places by judge"). The final is stored in a
// new database, as the scrutineering program stores it, then each dance and the whole final are
// calculated and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataModel.Models;
using General.Rules.Skating;
using General.Rules.Skating.ViewModels;

class Program
{
    static void Main(string[] args)
    {
        // Lines starting with # are skipped; every other line splits into dance, start number and
        // comma-separated places.
        var lines = File.ReadAllLines(args.Length > 0 ? args[0] : "examples/Skating/final.txt").Where(l => !l.StartsWith("#")).Select(l => l.Split(';')).ToList();
        using (var context = new ScrutinusContext(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sdf"), "DataModel.InitialData.InitialContent.xml"))
        {
            var competition = new Competition { Title = "Final", ExternalId = "1", Event = context.Events.First(), Section = context.Sections.First(), AgeGroup = context.AgeGroups.First(), Class = context.Classes.First(), CompetitionType = context.CompetitionTypes.First() };
            var round = new Round { Number = 1, Competition = competition, RoundType = context.RoundTypes.Single(r => r.Id == 4) };
            // The judge count comes from the first line, e.g. "SW;12;1,2,1" gives three judges.
            var judgeCount = lines[0][2].Split(',').Length;
            // Judges are signed by letter from their position: 0, 1, 2 give A, B, C.
            var judges = Enumerable.Range(0, judgeCount).Select(j => new OfficialInCompetition { Competition = competition, Role = context.Roles.Single(r => r.Id == 1), Official = new Official { Sign = ((char)('A' + j)).ToString(), Firstname = "Judge", Lastname = ((char)('A' + j)).ToString() } }).ToList();
            var dances = new Dictionary<string, DanceInRound>();
            var couples = new Dictionary<int, Participant>();
            foreach (var line in lines)
            {
                string shortName = line[0];
                // Each dance is added once, in the order it first appears; Count is read before
                // the new entry is stored, so the first dance gets SortOrder 1.
                if (!dances.ContainsKey(shortName))
                    round.DancesInRound.Add(dances[shortName] = new DanceInRound { Round = round, Dance = context.Dances.Single(d => d.ShortName == shortName), SortOrder = dances.Count + 1 });
                int number = int.Parse(line[1]);
                // A couple gets one Participant and one Qualified entry, however many dances list
                // it.
                if (!couples.ContainsKey(number))
                {
                    couples[number] = new Participant { Competition = competition, Number = number, Couple = new Couple { FirstMan = "Couple", LastMan = line[1], FirstWoman = "", LastWoman = "" } };
                    round.Qualifieds.Add(new Qualified { Round = round, Participant = couples[number] });
                }
                // Places are matched to judges by position, so every line must list them in the
                // same judge order.
                var places = line[2].Split(',').Select(int.Parse).ToList();
                for (int j = 0; j < judgeCount; j++)
                    round.Markings.Add(new Marking { Round = round, Participant = couples[number], Dance = dances[line[0]].Dance, Judge = judges[j].Official, Mark = places[j] });
            }
            context.OfficialCompetition.AddRange(judges);
            context.Rounds.Add(round);
            // The view model below loads the final by these ids, which exist only once the data is
            // saved.
            context.SaveChanges();

            var final = new SkatingFinalViewModel(context, competition.Id, round.Id);
            foreach (var dance in final.Dances)
            {
                // Each dance is placed on its own before the whole final is calculated; the
                // printed note is the last log line containing "Assigned".
                CompetitionRules.CalculatePlacesForDance(dance, final.Adjudicators.Count);
                Console.WriteLine(dance.Name);
                foreach (var couple in dance.Participants.OrderBy(p => p.Rank))
                    Console.WriteLine("  {0}. #{1}  marks {2}  ({3})", couple.Rank, couple.StartNumber, string.Join(",", couple.Ranks.Select(m => m.Mark)), couple.SkatingLog.LastOrDefault(l => l.Contains("Assigned")));
            }
            // Combines the dance results into the overall result, which is then read from Rule9.
            CompetitionRules.SkatingFinalRound(final, final.Adjudicators.Count);
            Console.WriteLine("Final");
            foreach (var couple in final.Skating.Rule9.OrderBy(c => c.Rank))
                Console.WriteLine("  {0}. #{1}  places {2}", couple.Rank, couple.StartNumber, string.Join(",", couple.Ranks));
        }
    }
}
