/*
 * Loads a TPS data set into memory and writes selected entries back out. The constructor registers
 * itself as the static Instance and optionally copies the .dat files into a working folder. It
 * then loads the lookup tables, couples, officials and competitions, in that order. Every reader
 * splits records with TPSSplitter, which turns a semicolon line with quoted fields into a string
 * array. ExportTPSData writes one line per dancing or excused competitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using TPSModel.Enumerations;

namespace TPSModel
{
    public class Model
    {
        private string _dataPath;
        private string _tpsPath;
        private string _infPath;
        private int _codePage;        

        public List<Couple> Couples { get; set; }
        public List<Competition> Competitions { get; set; }
        public List<Offical> Officals { get; set; }
        public Dictionary<string, TranslationElement> CompetitionTypes { get; set; }
        public Dictionary<string, TranslationElement> AgeGroups { get; set; }
        public Dictionary<string, TranslationElement> StartClasses { get; set; }
        public Dictionary<string, TranslationElement> DanceNames { get; set; }
        public Dictionary<string, TranslationElement> Sections { get; set; }

        public enum Languages
        {
            English = 1,
            German = 2
        };

        /// <summary>
        /// Holds the last-constructed model. Competitor.SetMarks reads Officals through it at call
        /// time, so constructing a second Model changes what earlier competitors look up.
        /// </summary>
        public static Model Instance { get; set; }
        public Languages Language { get; set; }
        
        public Model(string tpspath, string path, string pathToInfFiles, int codePage)
        {            
            _dataPath = path;
            _tpsPath = tpspath;
            _infPath = pathToInfFiles;
            _codePage = codePage;            
            // Instance is set before any loading so that code run during loading can reach this
            // model.
            Instance = this;
            Language = Languages.English;
            Competitions = new List<Competition>();
            // With a working path, that folder is created or emptied of every file directly inside
            // it, and then each *.dat file from tpspath is copied in; all later reads use the
            // copies. Without a working path, files are read in place from tpspath. INF files
            // always come from pathToInfFiles.
            if (path != null)
            {
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    var oldfiles = Directory.GetFiles(path);
                    foreach (var f in oldfiles)
                        File.Delete(f);
                }
                var files = Directory.GetFiles(tpspath, "*.dat");
                foreach (var f in files)
                {
                    File.Copy(f, path + @"\" + Path.GetFileName(f), true);
                }

            }
            else
            {
                _dataPath = tpspath;
            }

            
            // Officals is loaded before competitions, so it is filled before any judge lookup by
            // sign in Competitor.SetMarks during competition loading.
            LoadInfFiles();
            LoadCouples();
            LoadOfficials();
            LoadCompetitions();
        }

        /// <summary>
        /// The record tag in field 0 picks the table, and unknown tags are ignored. Most tables key
        /// on field 2 and pass fields 2, 3, 5 and 4 in that order; TnFm keys on field 3 and passes
        /// fields 3, 4, 6 and 5. An existing key is never overwritten, so across all five files the
        /// first line for a key wins.
        /// </summary>
        private void LoadInfFile(string path)
        {
            StreamReader reader = new StreamReader(path, Encoding.GetEncoding(_codePage));
            while (reader.EndOfStream == false)
            {
                var line = TPSSplitter(reader.ReadLine());
                switch (line[0])
                {
                    case "StKl":
                        if (StartClasses.ContainsKey(line[2]) == false)
                            StartClasses.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                        break;

                    case "TnFm":
                        if (CompetitionTypes.ContainsKey(line[3]) == false)
                            CompetitionTypes.Add(line[3], new TranslationElement(line[3], line[4], line[6], line[5]));
                        break;

                    case "StGr":
                        if (AgeGroups.ContainsKey(line[2]) == false)
                            AgeGroups.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                        break;

                    case "TnArt":
                        if (Sections.ContainsKey(line[2]) == false)
                            Sections.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                        break;

                    case "Tanz": // danceNames
                        if (DanceNames.ContainsKey(line[2]) == false)
                            DanceNames.Add(line[2], new TranslationElement(line[2], line[3], line[5], line[4]));
                        break;
                }
            }
            reader.Close();
        }

        private void LoadInfFiles()
        {
            AgeGroups = new Dictionary<string, TranslationElement>();
            CompetitionTypes = new Dictionary<string, TranslationElement>();
            DanceNames = new Dictionary<string, TranslationElement>();
            StartClasses = new Dictionary<string, TranslationElement>();
            Sections = new Dictionary<string, TranslationElement>();

            // The "-" entries are seeded first, so any "-" line in the INF files is ignored for
            // these two tables.
            AgeGroups.Add("-", new TranslationElement("-", "", "", "-"));
            StartClasses.Add("-", new TranslationElement("-", "", "", "-"));

            // Files load in order 0 to 4, and the first line for a key wins, so TPSINF0 takes
            // priority over later files.
            LoadInfFile(string.Format(@"{0}\TPSINF0.dat", _infPath));
            LoadInfFile(string.Format(@"{0}\TPSINF1.dat", _infPath));
            LoadInfFile(string.Format(@"{0}\TPSINF2.dat", _infPath));
            LoadInfFile(string.Format(@"{0}\TPSINF3.dat", _infPath));
            LoadInfFile(string.Format(@"{0}\TPSINF4.dat", _infPath));
        }
        
        /// <summary>
        /// Probes ids 1 to 199 with a four-digit zero-padded name; for example, id 7 gives
        /// 0007Td.dat. Gaps are skipped, and Competitions ends up in ascending id order.
        /// </summary>
        private void LoadCompetitions()
        {
            for (int i = 1; i < 200; i++)
            {
                String file = String.Format(@"{0}\{1:0000}Td.dat", _dataPath, i);
                if (File.Exists(file))
                {
                    LoadCompetition(i, file);
                }
            }
        }

        private void LoadCompetition(int id, string file)
        {
            StreamReader reader = new StreamReader(file, Encoding.GetEncoding(_codePage));

            // Only the header line is read here; Competition receives the id, the split header and
            // the data folder and loads the rest itself.
            var info = TPSSplitter(reader.ReadLine());
            reader.Close();
            Competition comp = new Competition(id, info, _dataPath);
            comp.LoadData();
            Competitions.Add(comp);
        }

        /// <summary>
        /// The couples file must exist or the reader throws. Each line, including empty ones,
        /// becomes a Couple, and a line whose field 0 is not an integer makes the Couple
        /// constructor throw.
        /// </summary>
        private void LoadCouples()
        {
            StreamReader reader = new StreamReader(_dataPath + @"\_VaTn.dat", Encoding.GetEncoding(_codePage));
            Couples = new List<Couple>();
            while (reader.EndOfStream == false)
            {
                var data = reader.ReadLine();
                Couples.Add(new Couple(data));
            }
            reader.Close();
        }

        /// <summary>
        /// Without the officials file, Officals stays empty and loading simply continues.
        /// </summary>
        private void LoadOfficials()
        {
            string path = _dataPath + @"\_VaFu.dat";
            Officals = new List<Offical>();
            if (File.Exists(path) == false)
                return;
            StreamReader reader = new StreamReader(path, Encoding.GetEncoding(_codePage));
            while (reader.EndOfStream == false)
            {
                var data = reader.ReadLine();
                var parts = TPSSplitter(data);
                int minid = 0;
                // MIN stays 0 when field 4 is missing or not a number, because TryParse reports
                // failure with 0. Fields 0 to 3 must exist.
                int.TryParse(parts.Length > 4 ? parts[4] : null, out minid);
                var o = new Offical()
                {
                    Club = parts[3],
                    FirstName = parts[1],
                    LastName = parts[2],
                    Sign = parts[0],
                    MIN = minid
                };

                Officals.Add(o);
            }
            reader.Close();
        }

        public void SaveParticipants()
        {
        }

        /// <summary>
        /// Calls LoadAllowedState on each competition in list order.
        /// </summary>
        public void UpdateAllowedStates()
        {
            foreach (var c in Competitions)
            {
                c.LoadAllowedState();

            }
        }
                
        /// <summary>
        /// Splits on ';' outside quotes; each '"' toggles quoting and is dropped. For example,
        /// 1;"a;b";c gives "1", "a;b" and "c". An empty string gives one empty element, and a
        /// trailing ';' adds an empty last element. A doubled quote inside a quoted part vanishes,
        /// so "a""b" gives ab.
        /// </summary>
        public static string[] TPSSplitter(string data)
        {            
            List<String> parts = new List<string>();
            bool insideString = false;            
            String s = "";
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == ';' && insideString == false)
                {
                    parts.Add(s);
                    s = "";
                }
                else if (data[i] == '"')
                {
                    insideString = !insideString;
                }
                else
                    s += data[i];
            }
            parts.Add(s);

            return parts.ToArray() ;
        }

        /// <summary>
        /// Writes one 12-field line: WDSF id; 1 when the couple is Dancing, otherwise 0; age group
        /// code; start class; four names; country; an empty field; MinID; start number. Values are
        /// written without quotes.
        /// </summary>
        public void ExportLine(Competition competition, Competitor couple, StreamWriter fs)
        {
            fs.WriteLine(string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}",
                competition.WDSF_Id, couple.State == CoupleState.Dancing ? "1" : "0", //AktuellesPaar
                competition.ExportAgeGroupCode,
                competition.StartClassGerman,
                couple.Couple.FirstNameHe, // VornamenHN;NachnameHN
                couple.Couple.LastNameHe,
                couple.Couple.FirstNameShe,
                couple.Couple.LastNameShe,
                couple.Couple.Country,
                "", // DownloadInformation
                couple.Couple.MinID,
                couple.Number.ToString()// BarNummer;
                ));
        }

        public void ExportTPSData(String fileName) 
        {
            // Overwrites any existing file and uses ASCII, so characters outside ASCII are written
            // as '?'.
            StreamWriter fs = new StreamWriter(fileName, false, Encoding.ASCII);
            foreach (Competition c in Competitions)
            {
                // Only Dancing and Excused entries are written, and Excused ones get 0 in the
                // second field.
                foreach (var d in c.Couples.Where(x => x.State == CoupleState.Dancing || x.State == CoupleState.Excused))
                {
                    ExportLine(c, d, fs);
                }
            }
            fs.Flush();
            fs.Close();
        }

    }
}
