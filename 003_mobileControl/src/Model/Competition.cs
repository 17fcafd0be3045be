/*
 * Holds one competition round read from a TPS line, together with its couples, judges, dances and
 * the devices picked to judge it. It writes that state to three files in the configured data path,
 * each named after the competition id. SaveCompetitionData writes the results, then the judge
 * data, then the selected devices. ReadSelectedDevices reads the device file back and matches it
 * against the device list of a DataModel. The constructor creates only empty Dances, HeatStrings
 * and SelectedDevices, so callers must fill Couples, Judges and Dances. The judge and device
 * writers share one lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using mobileControl.Helper;
using System.IO;
using System.Collections.ObjectModel;

namespace mobileControl.Model
{
    /// <summary>
    /// Type 1 is a normal round scored by crosses; any other value is handled as a final with
    /// places, both here and in Couple.
    /// </summary>
    public class Competition : DataObject
    {
        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Starts out as the value of the AutoLoad setting.
        /// </summary>
        private bool readyToLoad;

        public bool ReadyToLoad
        {
            get { return readyToLoad; }
            set { readyToLoad = value; }
        }

        private string title;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string round;

        public string Round
        {
            get { return round; }
            set { round = value; }
        }

        private string ageGroup;

        public string AgeGroup
        {
            get { return ageGroup; }
            set { ageGroup = value; }
        }

        private string section;

        public string Section
        {
            get { return section; }
            set { section = value; }
        }

        private DateTime created;

        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

        private int type;

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        private List<string> heatStrings;

        public List<string> HeatStrings
        {
            get { return heatStrings; }
            set { heatStrings = value; }
        }

        private ObservableCollection<Couple> couples;

        public ObservableCollection<Couple> Couples
        {
            get { return couples; }
            set { couples = value; }
        }

        private ObservableCollection<Judge> judges;

        public ObservableCollection<Judge> Judges
        {
            get { return judges; }
            set { judges = value; }
        }

        private ObservableCollection<Device> selectedDevices;

        public ObservableCollection<Device> SelectedDevices
        {
            get { return selectedDevices; }
            set { selectedDevices = value; }
        }

        private int flags;

        public int Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        private int marksFrom;

        public int MarksFrom
        {
            get { return marksFrom; }
            set { marksFrom = value; }
        }

        private int marksTo;

        public int MarksTo
        {
            get { return marksTo; }
            set { marksTo = value; }
        }

        private bool marksStrict;

        public bool MarksStrict
        {
            get { return marksStrict; }
            set { marksStrict = value; }
        }

        private int languageCode;

        public int LanguageCode
        {
            get { return languageCode; }
            set { languageCode = value; }
        }

        private List<Dance> dances;

        public List<Dance> Dances
        {
            get { return dances; }
            set { dances = value; }
        }


        /// <summary>
        /// Offsets added to characters by EncryptString, used in a repeating cycle.
        /// </summary>
        private byte[] encryptionArray = new byte[] { 1, 2, 3, 4, 5, 6, 7 };

        /// <summary>
        /// Shared by SaveJudgeData and SaveSelectedDevices, so their file writes on one instance
        /// run one at a time.
        /// </summary>
        private object fileLocker = new object(); 

        /// <summary>
        /// Splits the line with TPSSplitter and takes fields by fixed position: 0 type, 2 age
        /// group, 5 title, 6 round, 9 and 10 marks range, 13 section, 16 language, 17 flags, 18
        /// strict flag. A line with fewer than 19 fields throws IndexOutOfRangeException. A
        /// non-numeric value in fields 0, 9, 10, 16, 17 or 18 throws FormatException from
        /// int.Parse.
        /// </summary>
        public Competition(string id,string line)
        {
            SelectedDevices = new ObservableCollection<Device>();
            string[] parts = TPSModel.Model.TPSSplitter(line);
            this.Type = int.Parse(parts[0]);
            this.AgeGroup = parts[2];
            this.Title = parts[5];
            this.Round = parts[6];
            // Only the exact value 1 means strict; 0, 2 or any other number gives false.
            this.MarksStrict = int.Parse(parts[18]) == 1 ? true : false;
            this.MarksFrom = int.Parse(parts[9]);
            this.MarksTo = int.Parse(parts[10]);
            this.Section = parts[13];
            this.Id = id;
            this.LanguageCode = int.Parse(parts[16]);
            this.Flags = int.Parse(parts[17]);
            // Only the one-letter codes L and S are expanded; any other section code is kept as
            // read.
            if (this.Section == "L")
                this.Section = "Latin";
            else if (this.Section == "S")
                this.Section = "Standard";
            
            this.Dances = new List<Dance>();
            this.HeatStrings = new List<string>();
            if (mobileControlSettings.Default.AutoLoad)
            {
                this.readyToLoad = true; 
            }
            else 
            {
                this.readyToLoad = false;
            }
        }

        /// <summary>
        /// Shifts each character up by an entry of encryptionArray, starting at index counter % 6
        /// and wrapping to 0 after the last entry, so consecutive lines start at different offsets.
        /// Example: counter 8 starts at index 2, and the next character uses index 3. Each
        /// character is cast to byte first, so only its low 8 bits remain before the offset is
        /// added.
        /// </summary>
        private string EncryptString(string str,int counter)
        {
            int intCounter= counter % 6; // counter
            string result="";
            for (int i = 0; i < str.Length; i++)
            {
                result += (char)(((byte)str[i]) + encryptionArray[intCounter]);
                intCounter++;
                if(!(intCounter<encryptionArray.Length))
                    intCounter=0;
            }
            return result;
        }

        /// <summary>
        /// Writes &lt;id&gt;_Wt.dat, replacing any earlier file, with one line per couple: the
        /// number, the judge count, then for each judge the sign, the quoted marks for every dance
        /// in SortOrder, and ten times that judge's crosses. Example, normal round: judge A crosses
        /// dances one and three and gives a 1 in dance two, giving 12;1;A;"X;1;X;";20. In a final
        /// the places are written and the trailing number stays 0. It neither locks nor catches, so
        /// an I/O error leaves SaveCompetitionData before the other two files are written.
        /// </summary>
        public void SaveResults()
        { 
            //export results, always creating a new file
            var orderedCouples = Couples.OrderBy(o => o.Number).ToList();
                var orderedJudges = Judges.OrderBy(o => o.Sign);
                var orderedDances = Dances.OrderBy(d => d.SortOrder);


                StreamWriter resultFile;
                resultFile = new StreamWriter(mobileControlSettings.Default.DataPath + "\\" + this.id + "_Wt.dat", false, Encoding.Default);
                if (mobileControlSettings.Default.UseEncryption)
                {
                    // This marker line is written unshifted, ahead of the shifted couple lines.
                    resultFile.WriteLine("use encryption");
                }
                // Counts couple lines only, not the marker line; it sets each line's starting
                // offset in EncryptString.
                int counter = 0;// for encryption
                int marksSum = 0;
                string line;
                Judgement judgement;

                // Lines follow the order of the Couples collection.
                foreach (Couple couple in this.Couples)
                {
                    line = couple.Number.ToString() + ";" + orderedJudges.Count();
                    foreach (Judge judge in orderedJudges)
                    {
                        // Reset for each judge, so each trailing number counts only that judge's
                        // crosses.
                        marksSum = 0;
                        line += ";" + judge.Sign + ";\"";
                        foreach (Dance dance in orderedDances)
                        {
                            judgement = couple.GetResult(dance, judge);
                            // A value below 1 means no cross: Others then holds 1, 2 or 3, and 0
                            // leaves the field empty. GetResult returns a zero judgement for
                            // unmarked cells, so those also end up here.
                            if (judgement.Value < 1)
                            {
                                if (judgement.Others > 0)
                                {
                                    if (judgement.Others < 3) //L = 3
                                        line += judgement.Others.ToString() + ";";
                                    else
                                        line += "L;";
                                }
                                else
                                {
                                    line += ";";
                                }
                            }
                            else
                            {
                                // In a normal round any positive value prints as X; in a final the
                                // stored place is written as a number.
                                if (Type == 1)
                                {
                                    line += "X;";
                                    marksSum += 1;
                                }
                                else
                                {
                                    line += judgement.Value.ToString() + ";";
                                }
                            }
                        }
                        // Closes the quoted list; each mark inside keeps its trailing semicolon,
                        // as in "X;;X;".
                        line += "\";";
                        line += (marksSum * 10).ToString();
                    }
                    if(mobileControlSettings.Default.UseEncryption)
                    {
                        // The whole line is shifted, couple number included.
                        line = EncryptString(line,counter);
                    }
                    resultFile.WriteLine(line);
                    counter ++;
                }
                resultFile.Close();      
           
        }

        /// <summary>
        /// Writes &lt;id&gt;_Wr.dat with one GetCSVData line per judge, ordered by sign, replacing
        /// the file. Any exception is shown in a message box and not rethrown, so the caller
        /// carries on.
        /// </summary>
        public void SaveJudgeData()
        {
            lock (fileLocker)
            {
                try
                {
                    //Export judge data
                    StreamWriter deviceFile = new StreamWriter(mobileControlSettings.Default.DataPath + "\\" + this.id + "_Wr.dat", false, Encoding.Default);
                    foreach (Judge judge in Judges.OrderBy(j => j.Sign))
                    {
                        deviceFile.WriteLine(judge.GetCSVData(this.id));
                    }
                    deviceFile.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show("Could not save Judge Data: " + e.Message);
                }
            }
            

        }

        /// <summary>
        /// An exception from SaveResults propagates and skips the other two saves; the two later
        /// saves report their own errors.
        /// </summary>
        public void SaveCompetitionData()
        {
            SaveResults();
            SaveJudgeData();
            SaveSelectedDevices();
        }

        /// <summary>
        /// Writes &lt;id&gt;_Devices.dat with one device id per line, in SelectedDevices order;
        /// ReadSelectedDevices reads this format back. Errors are shown in a message box.
        /// </summary>
        private void SaveSelectedDevices()
        {
            lock (fileLocker)
            {
                try
                {
                    //Export device data
                    StreamWriter deviceFile = new StreamWriter(mobileControlSettings.Default.DataPath + "\\" + this.id + "_Devices.dat", false, Encoding.Default);
                    foreach (Device device in SelectedDevices)
                    {
                        deviceFile.WriteLine(device.Id);
                    }
                    deviceFile.Close();
                }
                catch (Exception e)
                {
                    MessageBox.Show("Could not save Device Data: " + e.Message);
                }
            }


        }

        /// <summary>
        /// Appends to SelectedDevices each device in context whose Id matches a line of the file,
        /// without clearing the collection first. Ids with no matching device are skipped, and a
        /// missing file leaves the collection unchanged. SingleOrDefault throws if context holds
        /// two devices with the same id.
        /// </summary>
        public void ReadSelectedDevices(DataModel context)
        {
            string path = mobileControlSettings.Default.DataPath + "\\" + this.id + "_Devices.dat";
            if (!File.Exists(path))
                return;
            StreamReader reader = new StreamReader(path);
            while (!reader.EndOfStream)
            {
                Device dev;
                string deviceId = reader.ReadLine();
                dev = context.Devices.SingleOrDefault(d => d.Id == deviceId);
                if (dev != null)
                {
                    this.SelectedDevices.Add(dev);
                }
            }
            reader.Close();
        }




    }
}
