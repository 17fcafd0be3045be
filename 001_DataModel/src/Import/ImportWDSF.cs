/*
 * Imports participants in two steps. Import parses a semicolon-separated file into a CheckImport
 * without touching the database. Commit then adds the collected couples and participants to the
 * context and saves them. CheckImport carries the counts and both lists between the two calls, so
 * Commit needs the object that Import returned. Couples are matched by their four names against a
 * list loaded once, and new couples are added to that list as well.
 */
using System;
using System.Collections.Generic;
using DataModel.Models;
using System.IO;
using System.Linq;

namespace DataModel.Import
{
    public class CheckImport
    {
        public int TotalItems { get; set; }
        public int NewItems { get; set; }
        public int ExistingItems { get; set; }
        public List<Participant> ToImport { get; set; }
        public List<Couple> NewCouples { get; set; }
    }

    public class ImportWDSF
    {
        private readonly ScrutinusContext _context;

        public ImportWDSF( ScrutinusContext context )
        {
            _context = context;
        }

        /// <summary>
        /// Reads rows laid out as in the other importers: competition external id in field 0,
        /// the four names in fields 4 to 7, country 8, region 9, "man_woman" MINs 10 and the start
        /// number 11. Rows it cannot use are named in errorMessage and left out.
        /// </summary>
        public CheckImport Import( string file, ref string errorMessage)
        {
            var competitions = _context.Competitions.ToList();
            var couples = _context.Couples.ToList();
            var result = new CheckImport { ToImport = new List<Participant>(), NewCouples = new List<Couple>() };
            var sr = new StreamReader( file, true );
            var lineNumber = 0;
            while ( !sr.EndOfStream )
            {
                var line = sr.ReadLine();
                lineNumber++;
                if ( line.Trim().Length == 0 )
                    continue;
                var row = line.Split( ';' );
                // TotalItems counts every non-blank line, including the rows rejected just below.
                result.TotalItems++;
                var competition = competitions.FirstOrDefault( c => c.ExternalId == row[0] );
                int number;
                // The length test comes first, so row[11] is parsed only when it exists. The
                // message names only the first check that fails.
                if ( row.Length < 12 || competition == null || !int.TryParse( row[11], out number ) )
                {
                    // errorMessage is appended to, not replaced, so the caller's starting value
                    // stays in front.
                    errorMessage += string.Format( "Line {0}: {1}\r\n", lineNumber, row.Length < 12 ? "fewer than 12 fields" : competition == null ? "unknown competition " + row[0] : "no start number" );
                    continue;
                }
                var couple = couples.FirstOrDefault( c => c.FirstMan == row[4] && c.LastMan == row[5] && c.FirstWoman == row[6] && c.LastWoman == row[7] );
                if ( couple == null )
                {
                    // For "123_456", MINMan is 123 and MINWoman is 456. Without an underscore, the
                    // whole field becomes MINMan and MINWoman is empty.
                    var mins = row[10].Split( '_' );
                    couple = new Couple { FirstMan = row[4], LastMan = row[5], FirstWoman = row[6], LastWoman = row[7], Country = row[8], Region = row[9], MINMan = mins[0], MINWoman = mins.Length > 1 ? mins[1] : "" };
                    // Adding the new couple to the lookup list makes a later line with the same
                    // four names reuse it, and that line counts as existing rather than new.
                    couples.Add( couple );
                    result.NewCouples.Add( couple );
                    result.NewItems++;
                }
                else
                {
                    result.ExistingItems++;
                }
                result.ToImport.Add( new Participant { Competition = competition, Couple = couple, Number = number, State = CoupleState.Dancing } );
            }
            sr.Close();
            return result;
        }

        public bool Commit( CheckImport import, ref string errorMessage)
        {
            try
            {
                foreach ( var c in import.NewCouples )
                {
                   _context.Couples.Add(c);
                }
                // Couples are saved by their own SaveChanges before any participant is added. If
                // the second save fails, the new couples stay stored.
                _context.SaveChanges();

                foreach ( var p in import.ToImport )
                {
                    _context.Participants.Add( p );
                }
                _context.SaveChanges();
                return true;
            }
            catch ( Exception e )
            {
                var message = e.Message;
                // Messages of nested inner exceptions are joined with ": ", giving "outer: inner:
                // innermost". Unlike Import, this overwrites errorMessage.
                while ( e.InnerException != null )
                {
                    e = e.InnerException;
                    message += ": " + e.Message;
                }
                errorMessage = message;
                return false;
            }
        }
    }
}
