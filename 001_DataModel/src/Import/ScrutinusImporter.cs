/*
 * Reads a delimited text file into ImportViewModel rows, one for each line with at least 13
 * fields. Field 0 finds the competition by external id and fields 4 to 7 find the couple by name.
 * Country and region are in 8 and 9, the two MINs in 10 and 11, and the start number in 12. Before
 * the couple lookup, it can rewrite the name and MIN fields from combined forms. Nothing is saved.
 * State sums the codes listed on ImportViewModel, and a line that throws keeps its row with State
 * 32.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using General.Interfaces;
using DataModel.Models;
using System.Diagnostics;


namespace DataModel.Import
{
    public class ScrutinusImporter : IFileImporter
    {
        private readonly IReportProgress reportProgress;

        public ScrutinusImporter( IReportProgress reportProgress )
        {
            this.reportProgress = reportProgress;
        }


        public IEnumerable<ImportViewModel> ImportFile(ScrutinusContext context, string filename, Competition defaultCompetition )
        {
            var competitions = context.Competitions.ToList();
            var couples = context.Couples.ToList();
           
            string[] file = File.ReadAllLines( filename );
            var retValue = new List<ImportViewModel>();
            for ( var i = 0; i < file.Length; ++i )
            {
                
                reportProgress.ReportStatus( "Reading File", i, file.Length );
                var status = new ImportViewModel { State = 0 };

                try
                {
                    var line = file[i];
                    var data = line.Split( ';' );
                    if ( data.Length < 2 )
                        data = line.Split( ',' );
                    if ( data.Length < 2 )
                        data = line.Split( '\t' );
                    if ( data.Length < 13 )
                        continue;

                    retValue.Add(status);

                    status.Competition = competitions.FirstOrDefault( c => c.ExternalId == data[0] );
                    if ( status.Competition == null )
                    {
                        status.State = 1;
                    }
                    // A combined "man / woman" name in field 4, with field 5 empty, overwrites fields
                    // 4 to 7 with first and last words of each half.
                    if ( data[5] == "" && ( data[4].Contains( "/" ) || data[4].Contains( "-" ) ) )
                    {
                        // A slash wins over a hyphen when both appear. "John Smith / Jane Anne
                        // Doe" gives John, Smith, Jane and Doe, because middle words are dropped.
                        // A hyphenated name such as "Smith-Jones" with no slash is split at its
                        // hyphen.
                        var separator = data[4].Contains( '/' ) ? '/' : '-';
                        var parts = data[4].Split( separator );

                        var frontNames = parts[0].Trim().Split(' ');
                        var backNames = parts[1].Trim().Split(' ');

                        data[4] = frontNames[0];
                        data[5] = frontNames[frontNames.Count() - 1];
                        data[6] = backNames[0];
                        data[7] = backNames[backNames.Count() - 1];
                    }

                    // The " - " form is handled the same way: "123 - 456" splits into 123, - and
                    // 456, so fields 10 and 11 become 123 and 456.
                    if ( data[10].Contains( " and " ) || data[10].Contains( " - " ) )
                    {
                        // Splitting on spaces assumes three tokens, as in "A and B": the first and
                        // third become fields 10 and 11.
                        var parts = data[10].Split( ' ' );

                        data[10] = parts[0].Trim();
                        data[11] = parts[2].Trim();

                    }
                    else
                    {
                        // Without a combined form, fields 10 and 11 are used as they stand. The
                        // message goes only to the console.
                        Console.WriteLine( "No Min" );
                    }



                    status.Couple = couples.FirstOrDefault( c => c.FirstMan == data[4] && c.LastMan == data[5] && c.FirstWoman == data[6] && c.LastWoman == data[7] );
                    // Code 2 is added to whatever code 1 set, for example 3 for an unknown
                    // competition and a new couple. New couples are not put back into the couples
                    // list.
                    status.State += status.Couple == null ? 2 : 0;
                    if ( status.Couple == null )
                    {
                        status.Couple = new Couple
                        {
                            FirstMan = data[4],
                            LastMan = data[5],
                            FirstWoman = data[6],
                            LastWoman = data[7],
                            Country = data[8],
                            Region = data[9],
                            MINMan = data[10],
                            MINWoman = data[11]

                        };
                    }
                    // The check also runs on a matched couple, so an existing couple with an empty
                    // MIN gets code 4 as well.
                    if ( status.Couple.MINMan == "" || status.Couple.MINWoman == "" )
                    {
                        status.State += 4;
                    }

                    var number = 0;
                    if ( int.TryParse( data[12], out number ) )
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
            reportProgress.RemoveStatusReport();
            return retValue;
        }
    }
}
