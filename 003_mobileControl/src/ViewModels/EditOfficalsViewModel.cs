/*
 * Imports judges from "_VaFu.Dat" in a chosen directory and gives each one a PIN. A judge reuses
 * the PIN stored for its sign in PinsJudges.csv under PathToTPSSettings, or gets a new random one.
 * Choosing a directory sets ImportDirectoryName, which reruns ReadJudges. saveNeeded records PINs
 * that are not yet written; it is exposed as DataChanged and cleared when the import command runs
 * SaveData.
 */
using mobileControl.Model;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;

using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using TPSModel;

namespace mobileControl.ViewModels
{
    public class EditOfficalsViewModel : ViewModelBase
    {
        private string importDirectoryName;
        /// <summary>
        /// Set true whenever ReadJudges draws a new PIN, and false after SaveData writes the file.
        /// </summary>
        private bool saveNeeded = false;

        public ObservableCollection<Judge> Judges
        {
            get;
            set;
        }

        public string ImportDirectoryName
        {
            get { return importDirectoryName; }
            set
            {
                importDirectoryName = value;
                RaisePropertyChanged(() => ImportDirectoryName);
                // Each assignment reloads the judges, even when the directory is unchanged.
                ReadJudges();
            }
        }

        public bool DataChanged
        {
            get { return saveNeeded; }
        }

        public ICommand ImportJudgesCommand
        {
            get;
            set;
        }

        public ICommand SelectDirectoryCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Number of PIN digits, taken from settings when the view model is built.
        /// </summary>
        public int PinLength { get; set; }

        public EditOfficalsViewModel()
        {
            SelectDirectoryCommand = new RelayCommand(SelectDirectory);
            ImportJudgesCommand = new RelayCommand(SaveData);
            Judges = new ObservableCollection<Judge>();
            PinLength = mobileControlSettings.Default.PinLength;
        }

        /// <summary>
        /// The result lies in [min, max): value % (max - min) runs from 0 to max - min - 1. For
        /// example, 1000 and 9999 give 1000 to 9998. When max &lt;= min it returns min without
        /// drawing.
        /// </summary>
        private static int NextPin(RandomNumberGenerator rng, int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            uint value = BitConverter.ToUInt32(buffer, 0);
            return (int)(min + value % (uint)(max - min));
        }

        private void ReadJudges()
        {
            Dictionary<string, string> pins = new Dictionary<string, string>();

            // read PINs from last import
            string fileName = mobileControlSettings.Default.PathToTPSSettings + "\\PinsJudges.csv";
            // Each CSV line is sign;name;pin;deviceId as SaveData writes it, and field 0 keys the
            // PIN in field 2. A sign listed twice keeps its last PIN; a short line is passed over.
            if (File.Exists(fileName))
            {
                StreamReader filePins = new StreamReader(fileName);
                while (!filePins.EndOfStream)
                {
                    string[] words = filePins.ReadLine().Split(';');
                    if (words.Length > 2)
                        pins[words[0]] = words[2];
                }
                filePins.Close();
            }

            string officialsFileName = System.IO.Path.Combine(ImportDirectoryName, "_VaFu.Dat");

            if (!File.Exists(officialsFileName))
            {
                System.Windows.Forms.MessageBox.Show("No officials found in selected directory");
                return;
            }

            // read Judges, replacing those of an earlier import
            this.Judges.Clear();
            var file = new StreamReader(officialsFileName);
            RandomNumberGenerator rand = RandomNumberGenerator.Create();
            // With PinLength 4 these are 1000 and 9999, so every PIN has exactly four digits.
            int pinmin = (int)Math.Pow(10, PinLength - 1);
            int pinmax = (int)Math.Pow(10, PinLength) - 1;
            while (!file.EndOfStream)
            {
                var line = file.ReadLine();
                string[] splittedline = TPSModel.Model.TPSSplitter(line);
                // Only lines whose sixth field contains "WR" become judges, built from the first
                // four fields.
                if (splittedline[5].Contains("WR"))
                {
                    Judge j = new Judge(splittedline[0], splittedline[1], splittedline[2], splittedline[3]);
                    // A known sign keeps its stored PIN, so PINs stay the same across imports.
                    if (pins.ContainsKey(j.Sign))
                    {
                        j.Pin = pins[j.Sign];
                    }
                    else
                    {
                        // build new Pins, save the list
                        j.Pin = NextPin(rand, pinmin, pinmax).ToString();
                        saveNeeded = true;
                    }

                    // The new PIN is redrawn until no judge already in the list has it. A stored
                    // PIN that clashes is replaced too, and the change is marked for saving.
                    var dbl = Judges.FirstOrDefault(jx => jx.Pin == j.Pin);
                    while (dbl != null)
                    {
                        j.Pin = NextPin(rand, pinmin, pinmax).ToString();
                        saveNeeded = true;
                        dbl = Judges.FirstOrDefault(jx => jx.Pin == j.Pin);
                    }

                    this.Judges.Add(j);
                }
            }
            file.Close();
        }

        private void SelectDirectory()
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            // Starting folder shown in the dialog; the user can browse away from it.
            dlg.SelectedPath = @"C:\TPS7\DatFiles";
            DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Assigning the property, not the field, triggers ReadJudges.
                ImportDirectoryName = dlg.SelectedPath;
            }
        }

        private void SaveData()
        {
            string fileName = mobileControlSettings.Default.PathToTPSSettings + "\\PinsJudges.csv";
            // This StreamWriter constructor overwrites the file, so it ends up holding exactly the
            // current Judges.
            StreamWriter file = new StreamWriter(fileName);
            foreach (Judge j in Judges)
            {
                file.WriteLine("{0};{1};{2};{3}", j.Sign, j.NiceName, j.Pin, j.DeviceId);
            }
            file.Close();
            saveNeeded = false;
        }
    }
}
