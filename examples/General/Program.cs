// Reads numbers from the arguments ("1,5" and "1.5" both work), shows the even ones through a
// live filtered view and prints them in chunks of two.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using General;
using General.Extensions;

class Program
{
    static void Main(string[] args)
    {
        var all = new ObservableCollection<double>();
        var even = new FilteredObservableCollection<double>(all) { Filter = d => d % 2 == 0 };
        even.CollectionChanged += (s, e) => Console.WriteLine("view {0}: {1}", e.Action, string.Join(" ", e.NewItems?.Cast<double>() ?? Enumerable.Empty<double>()));
        all.AddRange(args.Select(a => a.SaveParse()));
        Console.WriteLine("all: {0}", string.Join(" ", all));
        Console.WriteLine("even: {0} (count {1})", string.Join(" ", even), even.Count);
        foreach (var chunk in all.Chunk(2))
            Console.WriteLine("chunk: {0}", string.Join(" ", chunk));
    }
}
