using System;
using System.Collections.Generic;
using DataModel.Models;
using System.IO;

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
        /// Always returns null; rows are read and discarded.
        /// </summary>
        public CheckImport Import( string file, ref string errorMessage)
        {
            var sr = new StreamReader( file, true );
            while ( !sr.EndOfStream )
            {
                var row = sr.ReadLine().Split( ';' );
            }
            return null;
        }

        /// <summary>
        /// Couples are saved before participants so that participants referring to new couples find
        /// them stored.
        /// </summary>
        public bool Commit( CheckImport import, ref string errorMessage)
        {
            try
            {
                foreach ( var c in import.NewCouples )
                {
                   _context.Couples.Add(c);
                }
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
                // Inner exception messages are appended in order, joined with ": ".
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
