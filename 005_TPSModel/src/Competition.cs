/*
 * Reads one competition's state from a folder of per-competition files, each named by the id
 * padded to four digits, and turns their split lines into dances, officials, competitors, rounds
 * and their qualifiers. The constructor takes the raw row from the competition list and keeps the
 * raw type, age group, class and section codes, which the display properties resolve through
 * lookup tables in Model.Instance. LoadData must run after construction and calls the loaders in a
 * fixed order, because rounds, markings and the final look up entries in Couples and Dances.
 * SaveStartList writes the edited competitor states back into the start list file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;

namespace TPSModel
{
    public class Competition : INotifyPropertyChanged
    {
        public Int32 Id { get; set; }
        public String Title { get; set; }
        /// <summary>
        /// Raw codes taken from the input row; the Type, AgeGroup, StartClass and Section getters
        /// resolve them on each read rather than storing the text.
        /// </summary>
        private String type;
        private String ageGroup;
        private String startClass;
        private String section;
        private Boolean transmitToWdsf;
        private String dataPath;
        public Boolean TransmitToWDSF
        {
            get
            {
                return transmitToWdsf;
            }
            set
            {
                // PropertyChanged fires only on a real change, so setting the same value again
                // notifies no one.
                if (transmitToWdsf != value)
                {
                    transmitToWdsf = value;
                    RaiseEvent("TransmitToWDSF");
                }
            }
        }
        public String State { get; set; }
        public String WDSF_Id { get; set; }
        public Boolean CheckinAllowed { get; set; }
        public Boolean TPSAllowed { get; set; }
        public Event Event { get; set; }
        public String Type
        {
            get
            {
                // Looks the raw code up in the shared type table on every read; codes missing from
                // the table give a fixed fallback text instead of throwing.
                if (Model.Instance.CompetitionTypes.ContainsKey(type))
                {
                    return Model.Instance.CompetitionTypes[type].Text;
                }
                else
                    return "unknown type";
            }
        }

        public String AgeGroup
        {
            get
            {
                if (Model.Instance.AgeGroups.ContainsKey(ageGroup))
                {
                    return Model.Instance.AgeGroups[ageGroup].Text;
                }
                else
                    return "unknown Age Group";
            }
        }
        public String ExportAgeGroupCode
        {
            get
            {
                // Fixed mapping of the raw age group letter to an export label, independent of
                // Model.Instance; letters not listed, such as F or H, give "-".
                switch (ageGroup)
                {
                    case "A":
                        return "KIN I";
                    case "B":
                        return "KIN II";
                    case "C":
                        return "KIN I/II";
                    case "D":
                        return "JUN I";
                    case "E":
                        return "JUN II";
                    case "G":
                        return "JUG";
                    case "I":
                        return "HGR";
                    case "M":
                        return "HGR II";
                    case "N":
                        return "SEN I";
                    case "O":
                        return "SEN II";
                    case "P":
                        return "SEN III";
                    case "S":
                        return "SEN IV";
                    case "Q":
                        return "SEN";
                    default:
                        return "-";
                }
            }
        }
        public String AgeGroupGerman
        {
            get
            {
                if (Model.Instance.AgeGroups.ContainsKey(ageGroup))
                {
                    // Returns the table's Code rather than its Text, and "-" instead of a sentence
                    // when the code is unknown.
                    return Model.Instance.AgeGroups[ageGroup].Code;
                }
                else
                    return "-";
            }
        }
        public String StartClass
        {
            get
            {
                if (Model.Instance.StartClasses.ContainsKey(startClass))
                {
                    return Model.Instance.StartClasses[startClass].Text;
                }
                else
                    return "unknown start class";
            }
        }
        public String StartClassGerman
        {
            get
            {
                if (Model.Instance.StartClasses.ContainsKey(startClass))
                {
                    return Model.Instance.StartClasses[startClass].Code;
                }
                else
                    return "-";
            }
        }
        public String Section
        {
            get
            {
                if (Model.Instance.Sections.ContainsKey(section))
                {
                    return Model.Instance.Sections[section].Text;
                }
                else
                    return "unknown section";
            }
        }
        public int Stars { get; set; }
        public DateTime StartTime { get; set; }
        public List<Round> Rounds { get; set; }
        public List<OfficalWithRole> Judges { get; set; }
        public List<OfficalWithRole> Officals { get; set; }
        public List<String> Dances { get; set; }
        /// <summary>
        /// Filled by LoadStartlist; LoadRound, LoadFinale, LoadMarkings and CheckinCompetitionList
        /// find competitors here by couple id.
        /// </summary>
        public List<Competitor> Couples { get; set; }
        /* weitung für Klassierung und Tanznummerierung*/
        public Double WeightA { get; set; }
        public Double WeightB { get; set; }
        public Double WeightC { get; set; }
        public Double WeightD { get; set; }

        public Boolean IsFormation { get; set; }

        #region events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets only the id; every list stays null until LoadData runs.
        /// </summary>
        public Competition(Int32 id)
        {
            Id = id;
        }

        /// <summary>
        /// Initialisiert die Wettbewrbsdaten aus dem Eingabevoker
        /// </summary>
        /// <param name="id">Die Wettbewerbsid</param>
        /// <param name="data">Rohdaten aus der Wettbewerbsdatei</param>
        /// <param name="dataPath">Verzeichnis, in der die wettbewerbsdateien gespeichert sind</param>
        public Competition(Int32 id, String[] data, String dataPath)
            : this(id)
        {
            Id = id;
            // Field positions in the raw row: 1 title, 2 type, 3 section, 5 age group, 6 start
            // class, 9 stars, 20 start time, 24 WDSF id, so the array needs at least 25 entries.
            Title = data[1];
            
            
            // An empty start time falls back to the current time; otherwise DateTime.Parse reads
            // it with the current culture and throws on text it cannot read.
            if (data[20] != "")
                StartTime = DateTime.Parse(data[20]);
            else
            {
                StartTime = DateTime.Now;
            }
            WDSF_Id = data[24];
            type = data[2];
            ageGroup = data[5];
            startClass = data[6];
            section = data[3];
            this.dataPath = dataPath;
            int i = 0;
            // TryParse leaves i at 0 when the stars field is not a number, so a blank field gives
            // Stars = 0.
            int.TryParse(data[9], out i);
            Stars = i;
            // Runs after the raw codes are stored because the fallback uses their resolved texts;
            // with codes missing from every table the title becomes "unknown type unknown Age
            // Group unknown section".
            if (String.IsNullOrWhiteSpace(Title))
            {
                Title = Type + " " + AgeGroup + " " + Section;
            }
        }
        /// <summary>
        /// Initialisiert die Wettbewerbsdaten von der Festplatte
        /// </summary>
        public void LoadData()
        {
            // Dances must load before any round, since LoadRound keys each round line by its
            // dance, and LoadStartlist must run before LoadMarkings and the rounds, which look
            // competitors up in Couples.
            LoadDances();
            LoadOfficials();
            // Rounds is replaced on each call, so calling LoadData again rebuilds the round list
            // instead of appending to it.
            Rounds = new List<Round>();

            LoadState();
            LoadStartlist();
            LoadMarkings();
            LoadAllowedState();


            // {0:0000} pads the id to four digits, so id 42 gives "0042RlV1.dat" in dataPath; a
            // missing first-round file simply adds no round.
            String filename = String.Format(dataPath + "\\{0:0000}RlV1.dat", Id);
            LoadRound(filename, "1. Round", Enumerations.RoundType.Qualification,"1");

            filename = String.Format(dataPath + "\\{0:0000}RlV2.dat", Id);
            // The redance file is optional and gets the WDSF name "R".
            if (File.Exists(filename))
            {
                LoadRound(filename, "Redance", Enumerations.RoundType.Redance, "R");
            }


            // Further round files are numbered from 1 and labelled one higher: RlZ1 becomes "2.
            // Round" with WDSF name "2", RlZ2 "3. Round", and so on; the first missing number ends
            // the loop.
            for (int i = 1; i < 200; i++)
            {
                filename = String.Format(dataPath + "\\{0:0000}RlZ{1}.dat", Id, i);
                if (!LoadRound(filename, (i + 1) + ". Round", Enumerations.RoundType.Qualification,(i+1).ToString()))
                    break;
            }

            // State was set by LoadState above; only a final or finished competition gets a final
            // round, appended after all others.
            if (State == "Finale" || State == "Finished" || State == "Final")
                LoadFinale();


        }
        /// <summary>
        /// Initialisiert die Erlaubnis zur Markentry bzw. zum Checkin
        /// </summary>
        public void LoadAllowedState()
        {
            // Only the first line is read; a missing file leaves CheckinAllowed and TPSAllowed as
            // they were.
            String filename = String.Format(dataPath + "\\{0:0000}TdCtrl.dat", Id);
            if (!File.Exists(filename))
                return;
            StreamReader sr = new StreamReader(filename);
            String[] elements = Model.TPSSplitter(sr.ReadLine());
            // Fields 8 and 10 count as allowed only when they equal ".T." exactly; any other text
            // means not allowed.
            CheckinAllowed = elements[8] == ".T.";
            TPSAllowed = elements[10] == ".T.";
            sr.Close();


        }
        /// <summary>
        /// Initialisiert die Teilnehmerdaten
        /// </summary>
        private void LoadStartlist()
        {
            // Couples is reset before the file check, so a missing start list yields an empty list
            // rather than null.
            Couples = new List<Competitor>();
            String filename = String.Format(dataPath + "\\{0:0000}Sl.dat", Id);
            if (!File.Exists(filename))
                return;
            StreamReader sr = new StreamReader(filename, Encoding.UTF7);
            while (!sr.EndOfStream)
            {
                String line = sr.ReadLine();
                String[] elements = Model.TPSSplitter(line);
                Int32 cid = Int32.Parse(elements[0]);
                Couple c = Model.Instance.Couples.SingleOrDefault(c1 => c1.Id == cid);
                // Lines whose couple id is not in Model.Instance.Couples are skipped and get no
                // Competitor.
                if (c == null)
                    continue;
                //Schlussplatzienrung
                elements[13] = elements[13].EndsWith(";") ? elements[13].Substring(0, elements[13].Length - 1) : elements[13];
                elements[14] = elements[14].EndsWith(";") ? elements[14].Substring(0, elements[14].Length - 1) : elements[14];
                // Place fields 13 and 14 become 0 when empty after the trailing ';' was cut;
                // RawData keeps the trimmed values, and those are what SaveStartList writes back.
                Competitor comp = new Competitor()
                {
                    Couple = c,
                    Number = Int32.Parse(elements[1]),
                    Star = Int32.Parse(elements[7]),
                    Competition = this,
                    PlaceFrom = elements[13] != "" ? Int32.Parse(elements[13]) : 0,
                    PlaceTo = elements[14] != "" ? Int32.Parse(elements[14]) : 0,
                    LastRound = elements[9] + elements[10],
                    RawData = elements

                };
                // Each loaded competitor also registers this competition on the shared Couple
                // object.
                c.Competitions.Add(this);

                // LastRound is normalised to a round label matching the WDSF names: a leading
                // space or no ';' gives "", "V" gives "1", "E" gives "F", and otherwise the number
                // after the ';' plus one, so "Z;2" gives "3"; a non-numeric part gives "".
                String[] tmp = comp.LastRound.Split(new Char[] { ';' });
                if (comp.LastRound.StartsWith(" ") || tmp.Length < 2)
                    comp.LastRound = "";
                else
                {// ';' enthalten wenn Tanzabbruch
                    if (tmp[0] == "V")
                        comp.LastRound = "1";
                    else if (tmp[0] == "E")
                    {
                        comp.LastRound = "F";

                    }
                    else
                    {
                        int s = 0;
                        if (!int.TryParse(tmp[1], out s))
                        {
                            comp.LastRound = "";
                        }
                        else
                        {
                            comp.LastRound = (s + 1).ToString();
                        }
                    }
                }
                // Field 6 sets the couple state; codes other than "-", "E" and "F" leave State at
                // its default.
                switch (elements[6])
                {
                    case "-":
                        comp.State = Enumerations.CoupleState.Dancing;
                        break;
                    case "E":
                        comp.State = Enumerations.CoupleState.Excused;
                        break;
                    case "F":
                        comp.State = Enumerations.CoupleState.Missing;
                        break;
                }




                Couples.Add(comp);
            }
            sr.Close();


        }

        public void SaveStartList()
        {
            String filename = String.Format(dataPath + "\\{0:0000}Sl.dat", Id);
            StreamWriter sw = new StreamWriter(filename, false, Encoding.ASCII);
            // Rewrites the whole start list in ascending start number order from each competitor's
            // RawData, so fields other than the state are written back from the values read by
            // LoadStartlist.
            foreach (Competitor c in Couples.OrderBy(c => c.Number))
            {
                for (int i = 0; i < c.RawData.Count(); i++)
                {
                    // Field 6 is not taken from RawData but from the current State, so State
                    // changes made after loading reach the file.
                    if (i != 6)
                    {
                        // Blank fields, and fields holding a ';', are written quoted so the field
                        // count per line stays the same.
                        String entry = String.IsNullOrWhiteSpace(c.RawData[i]) ? "\"\";" : c.RawData[i].Contains(";") ? "\"" + c.RawData[i] + "\";" : c.RawData[i] + ";";
                        sw.Write(entry);
                    }
                    else
                    {
                        switch (c.State)
                        {
                            case Enumerations.CoupleState.Dancing:
                                sw.Write("-;");
                                break;
                            case Enumerations.CoupleState.Excused:
                                sw.Write("E;");
                                break;
                            case Enumerations.CoupleState.Missing:
                                sw.Write("F;");
                                break;
                        }
                    }
                }
                sw.WriteLine("");
            }
            sw.Close();

            // After the start list, a touch file named with the four-digit id and this machine's
            // name is overwritten with the current time and machine name.
            StreamWriter touchFile = new StreamWriter(String.Format(dataPath + "\\Touch.TuStl.{0:0000}.{1}.dat", Id, Environment.MachineName), false, Encoding.ASCII);
            touchFile.WriteLine("\"{0}\";{1}", DateTime.Now.ToString(), Environment.MachineName);
            touchFile.Close();

        }
        /// <summary>
        /// Ermittelt die Finale-Runde
        /// </summary>
        private void LoadFinale()
        {
            String filename = String.Format(dataPath + "\\{0:0000}Sl.dat", Id);
            StreamReader sr = new StreamReader(filename, Encoding.UTF7);

            // The final round is built without the per-dance Couples and Dances that LoadRound
            // fills, and gets the WDSF name "F" that LoadMarkings also uses for the final.
            Round r = new Round() { Title = "Final", Type = Enumerations.RoundType.Final };
            r.Qualified = new List<Competitor>();
            r.Id = Guid.NewGuid();
            r.Competition = this;
            r.WDSF_Name = "F";
            while (!sr.EndOfStream)
            {

                String line = sr.ReadLine();
                String[] elements = Model.TPSSplitter(line);
                // Qualifiers for the final are read again from the start list file rather than
                // from Couples: a line counts when field 9 starts with "E", is empty or is " ;",
                // and field 6 is "-".
                if ((elements[9].StartsWith("E") || elements[9].Equals("") || elements[9] == " ;") && elements[6] == "-")
                {

                    int cid = Int32.Parse(elements[0]);
                    // The competitor is looked up in Couples, so the couple must have been loaded
                    // by LoadStartlist.
                    r.Qualified.Add(Couples.SingleOrDefault(c => c.Couple.Id == cid));
                }
            }
            sr.Close();

            Rounds.Add(r);
        }
        /// <summary>
        /// Ermittelt den aktuellen Status des Wettbewerbs
        /// </summary>
        private void LoadState()
        {
            String filename = String.Format(dataPath + "\\{0:0000}Ckp.dat", Id);
            if (!File.Exists(filename))
            {
                State = "";
                return;
            }
            StreamReader sr = new StreamReader(filename, Encoding.UTF7);
            // Only the last two lines are kept; when the file ends with an empty line the one
            // before it is used.
            String lastLine = "", currentLine = "";
            while (!sr.EndOfStream)
            {
                lastLine = currentLine;
                currentLine = sr.ReadLine();
            }
            sr.Close();
            if (currentLine == "")
                currentLine = lastLine;
            String[] elements = Model.TPSSplitter(currentLine);
            if (elements.Length < 2)
            {
                State = "";
                return;
            }
            // Field 1 holds the round code: "V" gives "1. Round", "Z" with field 2 = 2 gives "3.
            // Round" as in LoadData's naming, "E" gives "Final" and "#" gives "Finished"; other
            // codes leave State unchanged.
            switch (elements[1])
            {
                case "V":
                    State = "1. Round";
                    break;
                case "Z":
                    int i = int.Parse(elements[2]);
                    State = (i + 1) + ". Round";
                    break;
                case "E":
                    State = "Final";
                    break;
                case "#":
                    State = "Finished";
                    break;
            }
        }
        /// <summary>
        /// Ermittelt die Tanzliste
        /// </summary>
        private void LoadDances()
        {
            // Dances is reset first, so a missing file gives an empty list.
            Dances = new List<string>();
            String filename = String.Format(dataPath + "\\{0:0000}Tanz.dat", Id);
            if (!File.Exists(filename)) return;
            StreamReader sr = new StreamReader(filename, Encoding.UTF7);
            while (!sr.EndOfStream)
            {
                String[] elements = Model.TPSSplitter(sr.ReadLine());

                // Only the first field of each line is kept, in file order; LoadRound pairs the
                // n-th line of a round file with the n-th dance in this list.
                Dances.Add(elements[0]);

            }
            sr.Close();

        }
        /// <summary>
        /// lädt die Startliste der angegebenen Änderungsdatei
        /// </summary>
        /// <param name="filename">Relative Pfad zur Änderungsdatei</param>
        /// <param name="roundname">Anzeigename der Runde</param>
        /// <param name="type">Typ der Runde</param>
        /// <returns></returns>
        private bool LoadRound(String filename, String roundname, Enumerations.RoundType type, String WDSF_Name)
        {

            // Returning false for a missing file is what ends LoadData's numbered round loop.
            if (!File.Exists(filename))
                return false;



            Round r = new Round()
            {
                Type = type,
                Title = roundname,
                Couples = new Dictionary<string, List<List<Competitor>>>(),
                Dances = new List<string>(),
                Id = Guid.NewGuid(),
                Qualified = new List<Competitor>(),
                Competition = this,
                WDSF_Name = WDSF_Name
            };
            // The round is added to Rounds before its file is read, and copies the competition's
            // dance list.
            Rounds.Add(r);
            foreach (String s in Dances)
            {
                r.Dances.Add(s);
            }

            StreamReader sr = new StreamReader(filename, Encoding.UTF7);
            int danceCounter = 0;
            List<List<Competitor>> couples;

            while (!sr.EndOfStream)
            {
                couples = new List<List<Competitor>>();
                // Each line of the file is one dance, keyed by the dance at the same position in
                // Dances.
                r.Couples.Add(Dances[danceCounter], couples);


                String oneDance = sr.ReadLine();
                String[] elements = Model.TPSSplitter(oneDance); //[0] = Anzahl der beteiligten Gruppen

                // Field 0 is the number of groups, and fields 1 to that number each hold a further
                // list of couple ids that TPSSplitter splits again; for "2" the next two fields
                // become two group lists.
                Int32 groups = Int32.Parse(elements[0]);
                for (int i = 1; i <= groups; i++)
                {
                    String[] ids = Model.TPSSplitter(elements[i]); //Beteiligte Paare
                    List<Competitor> lc = new List<Competitor>();
                    couples.Add(lc);
                    foreach (String id in ids)
                    {
                        // Empty ids from the split are skipped.
                        if (!String.IsNullOrEmpty(id))
                        {
                            int cid = Int32.Parse(id);
                            Competitor coup = Couples.SingleOrDefault(c => c.Couple.Id == cid);
                            lc.Add(coup);


                            // Qualified collects each competitor once, in order of first
                            // appearance across all dances and groups.
                            if (!r.Qualified.Contains(coup))
                                r.Qualified.Add(coup);
                        }
                    }
                }

                danceCounter++;

            }

            sr.Close();

            return true;
        }
        /// <summary>
        /// Ermittelt die zustezlich zu den Paaren angemeldeten Offiziellen
        /// </summary>
        private void LoadOfficials()
        {

            // Both lists are reset first, so missing files give empty lists.
            Judges = new List<OfficalWithRole>();
            Officals = new List<OfficalWithRole>();
            String filename = String.Format(dataPath + "\\{0:0000}Wr.dat", Id);
            StreamReader sr;
            if (File.Exists(filename))
            {
                sr = new StreamReader(filename, Encoding.UTF7);
                while (!sr.EndOfStream)
                {
                    String[] data = Model.TPSSplitter(sr.ReadLine());
                    // Only lines with role "WR" in the first file become judges, all with the role
                    // "Adjudicator"; the official is found by sign in field 0 and is null when no
                    // official has that sign.
                    if (data[1] == "WR")
                    {
                        Offical o;
                        o = Model.Instance.Officals.SingleOrDefault(o2 => o2.Sign == data[0]);
                        this.Judges.Add(new OfficalWithRole() { Offical = o, Role = "Adjudicator" });

                    }
                }
                sr.Close();
            }

            filename = String.Format(dataPath + "\\{0:0000}Fo.dat", Id);
            if (!File.Exists(filename))
                return;
            sr = new StreamReader(filename, Encoding.UTF7);
            while (!sr.EndOfStream)
            {
                String[] data = Model.TPSSplitter(sr.ReadLine());
                Offical off = Model.Instance.Officals.SingleOrDefault(o => o.Sign == data[0]);
                String type = "";
                // Role codes map to English role names; an unknown code still adds the official,
                // with an empty role.
                switch (data[1])
                {
                    case "CM":
                        type = "Chairman";
                        break;
                    case "BS":
                        type = "Associate";
                        break;
                    case "TL":
                        type = "Speaker";
                        break;
                    case "PR":
                        type = "Scrutineer";
                        break;
                }
                Officals.Add(new OfficalWithRole() { Offical = off, Role = type });
            }
            sr.Close();
        }
        /// <summary>
        /// Ermittelt die eingegebenen Informationen aus der angegebenen Datei 
        /// </summary>
        /// <param name="file">Vollständiger Pfad und Dateiname der Eingabedatei</param>
        /// <param name="round">Lesbarer Name der Runde für die die Informationen eingegeben wurden</param>
        private void LoadMarkings(String file, String round)
        {
            // Each line starts with the couple id; the whole raw line goes to SetMarks for the
            // matching competitor with the round label, and lines for unknown couples are skipped.
            StreamReader sr = new StreamReader(file, Encoding.UTF7);

            while (!sr.EndOfStream)
            {
                String s = sr.ReadLine();
                String[] elements = Model.TPSSplitter(s);
                Int32 cid = Int32.Parse(elements[0]);
                Competitor comp = Couples.FirstOrDefault(c => c.Couple.Id == cid);
                if (comp != null)
                    comp.SetMarks(s, round);
            }
            sr.Close();

        }
        /// <summary>
        /// Ermittelt die eingegebenen Informationen aus den Eingabedateien
        /// </summary>
        private void LoadMarkings()
        {

            // Round labels passed on are "1", "R", "2" up to "20" and "F", the same values as the
            // WDSF names LoadData gives the rounds.
            String filename = String.Format(dataPath + "\\{0:0000}WtV1.dat", Id);
            if (File.Exists(filename))
                LoadMarkings(filename, "1");


            filename = String.Format(dataPath + "\\{0:0000}WtV2.dat", Id);
            if (File.Exists(filename))
                LoadMarkings(filename, "R");

            // Numbered marking files run from WtZ1 to WtZ19 at most and stop at the first missing
            // one.
            for (int i = 1; i < 20; i++)
            {
                filename = String.Format(dataPath + "\\{0:0000}WtZ{1}.dat", Id, i);
                if (File.Exists(filename))
                {
                    LoadMarkings(filename, (i + 1).ToString());
                }
                else
                    break;
            }

            filename = String.Format(dataPath + "\\{0:0000}WtE1.dat", Id);
            if (File.Exists(filename))
                LoadMarkings(filename, "F");
        }

        #endregion

        /// <summary>
        /// Löst ein PropertyChanged-Event aus
        /// </summary>
        /// <param name="Property">Name der Property der das Event auslösen soll</param>
        protected void RaiseEvent(string property)
        {
            // Nothing happens when no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
