using System.Collections.Generic;
using DataModel.Models;

namespace DataModel.Import
{
    /// <summary>
    /// Reads a file of entries into rows that tell for each entry its competition, couple, number
    /// and State flags.
    /// </summary>
    public interface IFileImporter
    {
        IEnumerable<ImportViewModel> ImportFile(ScrutinusContext context, string filename, Competition defaultCompetition);
    }
}
