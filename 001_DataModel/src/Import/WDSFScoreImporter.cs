/*
 * Reads a comma-separated score file into ImportViewModel rows for the given defaultCompetition.
 * Every accepted row gets a newly built Couple and State 2, because the context is never searched
 * for existing couples. Fields are: 0 start number, 1 and 2 the man's names, 3 his MIN, 4 and 5
 * the woman's names, 6 her MIN, 7 country and 8 external id. Lines with fewer than nine fields are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DataModel.Models;

namespace DataModel.Import
{
    public class WDSFScoreImporter : IFileImporter
    {
        public IEnumerable<ImportViewModel> ImportFile( ScrutinusContext context, string filename, Competition defaultCompetition )
        {
            var retValue = new List<ImportViewModel>();

            // The using block closes the reader even if parsing a line throws.
            using ( var reader = new StreamReader( filename ) )
            {
                while ( !reader.EndOfStream )
                {
                    var data = reader.ReadLine().Split( ',' );
                    if ( data.Length < 9 )
                        continue;

                    var couple = new Couple
                    {
                        MINMan = data[3],
                        MINWoman = data[6],
                        Country = data[7],
                        ExternalId = data[8],
                        FirstMan = data[1],
                        LastMan = data[2],
                        FirstWoman = data[4],
                        LastWoman = data[5]
                    };

                    // A line whose first field is no start number, such as a header, is skipped.
                    int number;
                    if ( !int.TryParse( data[0], out number ) )
                        continue;
                    retValue.Add( new ImportViewModel
                    {
                        Couple = couple,
                        Number = number,
                        Competition = defaultCompetition,
                        State = 2
                    } );
                }
            }

            return retValue;
        }
    }
}
