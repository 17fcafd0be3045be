/*
 * Reads a delimited text file line by line and turns each line with at least 13 fields into an
 * ImportViewModel that links a competition, found by external id in field 0, with a couple, found
 * by the four names in fields 6 to 9 or newly built. Nothing is written to the context:
 * competitions and couples are loaded into lists once and only searched. State sums the codes
 * listed on ImportViewModel. Progress is reported for each line and removed after the loop.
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
    class DtvImporter: IFileImporter
    {
        private readonly IReportProgress reportProgress;

        public DtvImporter(IReportProgress reportProgress)
        {
            this.reportProgress = reportProgress;
        }

        public IEnumerable<ImportViewModel> ImportFile(ScrutinusContext context, string filename, Competition defaultCompetition)
        {
            var competitions = context.Competitions.ToList();
            var couples = context.Couples.ToList();
            var retValue = new List<ImportViewModel>();

            string[] file = File.ReadAllLines( filename );
            for ( var t = 0; t < file.Length; t++ )
            {
                reportProgress.ReportStatus( "Reading file", t, file.Length );
                var status = new ImportViewModel { State = 0 };

                try
                {
                    var line = file[t];
                    var data = line.Split( ';' );
                    // The delimiter is chosen by trial: semicolon first, then comma, then tab. For
                    // "a,b,c" the semicolon split gives one field, so the comma split with three
                    // fields is used.
                    if ( data.Length < 2 )
                        data = line.Split( ',' );
                    if ( data.Length < 2 )
                        data = line.Split( '\t' );
                    // Field 12 holds the start number; shorter lines are skipped and produce no row.
                    if ( data.Length < 13 )
                        continue;

                    // The row is added before parsing, so a line that throws still appears in the
                    // result, with State 32 set by the catch.
                    retValue.Add( status );

                    for ( var i = 0; i < data.Length; ++i )
                    {
                        if ( data[i].StartsWith( "\"" ) ) // workaround for files with quoted elements
                            data[i] = data[i].Substring( 1, data[i].Length - 2 );
                    }

                    status.RegisterCouple = data[2] == "1";
                    status.Competition = competitions.FirstOrDefault( c => c.ExternalId == data[0] );
                    if ( status.Competition == null )
                    {
                        status.State = 1;
                    }

                    status.Couple = couples.FirstOrDefault( c => c.FirstMan == data[6] && c.LastMan == data[7] && c.FirstWoman == data[8] && c.LastWoman == data[9] );
                    // Codes add up: an unknown competition with a new couple gives 1 + 2 = 3. New
                    // couples are not added to the couples list, so two lines naming the same
                    // unknown couple build two separate Couple objects.
                    status.State += status.Couple == null ? 2 : 0;
                    if ( status.Couple == null )
                    {
                        status.Couple = new Couple
                        {
                            FirstMan = data[6],
                            LastMan = data[7],
                            FirstWoman = data[8],
                            LastWoman = data[9],
                            Country = data[10],
                            Region = data[11],

                        };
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
