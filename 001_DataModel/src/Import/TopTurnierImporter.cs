/*
 * Reads a delimited text file into ImportViewModel rows, one for each line with at least five
 * fields, and sets each parsed row's Competition to the defaultCompetition passed in. Fields 1 to
 * 4 are the couple's names and field 5 is the country. Quotes and null characters are stripped
 * from every field first. Nothing is saved, no progress is reported, and State sums the codes
 * listed on ImportViewModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using General.Interfaces;
using DataModel.Models;
using System.Diagnostics;


namespace DataModel.Import
{
    /// <summary>
    /// Reads with the system default encoding; the start number comes from the first field.
    /// </summary>
    class TopTurnierImporter : IFileImporter
    {

        public IEnumerable<ImportViewModel> ImportFile(ScrutinusContext context, string filename, Competition defaultCompetition)
        {
            var competitions = context.Competitions.ToList();
            var couples = context.Couples.ToList();
            var reader = new StreamReader(filename, Encoding.Default);
            var retValue = new List<ImportViewModel>();

            while ( !reader.EndOfStream )
            {
                var status = new ImportViewModel { State = 0 };

                try
                {
                    var line = reader.ReadLine();
                    var data = line.Split( ';' );
                    if ( data.Length < 2 )
                        data = line.Split( ',' );
                    if ( data.Length < 2 )
                        data = line.Split( '\t' );
                    // Five fields are required; the country in field 5 may be missing.
                    if ( data.Length < 5 )
                        continue;

                    retValue.Add( status );

                    for ( var i = 0; i < data.Length; ++i )
                    {
                        // A field in quotes loses its first and last character, so a quoted
                        // "Smith" becomes Smith.
                        if ( data[i].StartsWith( "\"" ) ) // workaround for files with quoted elements
                            data[i] = data[i].Substring( 1, data[i].Length - 2 );
                        // Null characters are removed.
                        data[i] = data[i].Replace( "\0", "" );
                    }

                    // This lookup on field 0 only affects State: code 1 is kept when nothing
                    // matches, while Competition is replaced by defaultCompetition two lines
                    // later.
                    status.Competition = competitions.FirstOrDefault( c => c.ExternalId == data[0] );
                    if ( status.Competition == null )
                    {
                        status.State = 1;
                    }

                    status.Couple = couples.FirstOrDefault( c => c.FirstMan == data[1] && c.LastMan == data[2] && c.FirstWoman == data[3] && c.LastWoman == data[4] );

                    status.Competition = defaultCompetition;

                    status.State += status.Couple == null ? 2 : 0;
                    if ( status.Couple == null )
                    {
                        status.Couple = new Couple
                        {
                            FirstMan = data[1],
                            LastMan = data[2],
                            FirstWoman = data[3],
                            LastWoman = data[4],
                            Country = data.Length > 5 ? data[5] : "",
                         };
                    }
                    var number = 0;
                    // Field 0 is used both as the competition id in the lookup above and as the
                    // start number here. A non-numeric value adds code 16.
                    if ( int.TryParse( data[0], out number ) )
                        status.Number = number;
                    else
                    {
                        status.State += 16;
                    }
                }
                catch ( Exception e )
                {
                    status.State = 32;
                    System.Diagnostics.Debug.WriteLine( e.Message );
                }
            }
        
           // The reader is closed only after the loop. Each read happens inside the try, so a
           // failing line ends up as a row with State 32.
           reader.Close();

            return retValue;
        }
    }
}
