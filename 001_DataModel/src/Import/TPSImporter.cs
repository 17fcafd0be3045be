/*
 * Reads a delimited text file, decoded with the system default encoding, into one ImportViewModel
 * for each line that has at least 12 fields. Field 0 finds the competition by external id, and
 * field 1 set to "1" marks the couple for registration. Fields 4 to 7 find or build the couple,
 * with country and region from 8 and 9. Field 10 holds both MINs and field 11 the start number.
 * Nothing is saved to the context; State sums the codes listed on ImportViewModel.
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
    public class TPSImporter : IFileImporter
    {
        private readonly IReportProgress reportProgress;

        public TPSImporter( IReportProgress reportProgress )
        {
            this.reportProgress = reportProgress;
        }


        public IEnumerable<ImportViewModel> ImportFile( ScrutinusContext context, string filename, Competition defaultCompetition )
        {
            var competitions = context.Competitions.ToList();
            var couples = context.Couples.ToList();
            var retValue = new List<ImportViewModel>();

            string[] file = File.ReadAllLines( filename, Encoding.Default );
            for ( var t = 0; t < file.Length; t++ )
            {
                reportProgress.ReportStatus( "Reading file", t, file.Length );
                var status = new ImportViewModel { State = 0 };

                try
                {
                    var line = file[t];
                    var data = line.Split( ';' );
                    // Semicolon is tried first, then comma, then tab, each only when the previous
                    // split gave fewer than two fields.
                    if ( data.Length < 2 )
                        data = line.Split( ',' );
                    if ( data.Length < 2 )
                        data = line.Split( '\t' );
                    // Fields 10 and 11 are read later, so at least 12 fields are required.
                    if ( data.Length < 12 )
                        continue;

                    // The row is added before the fields are parsed, so a line that throws still
                    // reports State 32 through the catch.
                    retValue.Add( status );

                    status.Competition = competitions.FirstOrDefault( c => c.ExternalId == data[0] );
                    if ( status.Competition == null )
                    {
                        status.State = 1;
                    }

                    status.RegisterCouple = data[1] == "1";
                    // A combined "man / woman" name in field 4, with field 5 empty, fills fields 4 to 7.
                    if ( data[5] == "" && ( data[4].Contains( "/" ) || data[4].Contains( "-" ) ) )
                    {
                        // For "John Smith / Jane Doe", the fields become John, Smith, Jane and
                        // Doe. Only the first and last word of each half are kept, and a slash
                        // wins over a hyphen.
                        var separator = data[4].Contains( '/' ) ? '/' : '-';
                        var parts = data[4].Split( separator );

                        var frontNames = parts[0].Trim().Split( ' ' );
                        var backNames = parts[1].Trim().Split( ' ' );

                        data[4] = frontNames[0];
                        data[5] = frontNames[frontNames.Count() - 1];
                        data[6] = backNames[0];
                        data[7] = backNames[backNames.Count() - 1];
                    }

                    var minMan = "";
                    var minWoman = "";


                    // Three MIN forms are read. "123 and 456" or "123 - 456" takes the first and
                    // third space-separated tokens, "123_456" splits at the underscore, and
                    // anything else leaves both MINs empty.
                    if ( data[10].Contains( " and " ) || data[10].Contains( " - " ) )
                    {
                        var parts = data[10].Split( ' ' );

                        minMan = parts[0].Trim();
                        minWoman = parts[2].Trim();

                    }
                    else
                    {
                        if ( data[10].Contains( "_" ) )
                        {
                            var parts = data[10].Split( '_' );

                            minMan = parts[0];
                            minWoman = parts[1];
                        }

                    }

                    // New couples are not added to the lookup list, so repeated unknown names
                    // build a separate Couple object each time.
                    status.Couple = couples.FirstOrDefault( c => c.FirstMan == data[4] && c.LastMan == data[5] && c.FirstWoman == data[6] && c.LastWoman == data[7] );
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
                            MINMan = minMan,
                            MINWoman = minWoman


                        };
                    }
                    // Parsed MINs are stored only on newly built couples. A matched couple keeps
                    // its own MINs, and code 4 reflects those.
                    if ( status.Couple.MINMan == "" || status.Couple.MINWoman == "" )
                    {
                        status.State += 4;
                    }

                    var number = 0;
                    if ( int.TryParse( data[11], out number ) )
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
