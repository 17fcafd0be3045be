/*
 * Picks an importer by the lower-cased file extension, so "x.CSV" and "x.csv" both give a
 * ScrutinusImporter, as does ".txt". Any other extension returns null. The .dallas and .top
 * importers are built without the progress reporter.
 */
using System;
using System.IO;
using General.Interfaces;
using DataModel.Models;

namespace DataModel.Import
{
    public class FileImporterFactory
    {
        public static IFileImporter GetFileImporter( string filename, IReportProgress reportProgress )
        {
            var fi = new FileInfo( filename );
            var extension = fi.Extension.ToLower();
            switch ( extension )
            {
                case ".tps":
                    return new TPSImporter( reportProgress );

                case ".txt":
                case ".csv":
                    return new ScrutinusImporter( reportProgress );

                case ".dtv":
                    return new DtvImporter( reportProgress );

                case ".dallas":
                    return new WDSFScoreImporter();

                case ".top":
                    return new TopTurnierImporter();

            }

           return null;
        }
    }
}
