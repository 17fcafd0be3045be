using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace mobileControl.Model
{
    /// <summary>
    /// The program's data: the devices and the competitions that the scoring program left in the
    /// data folder. Competition &lt;id&gt; is read from &lt;id&gt;_Wb.dat (the competition line,
    /// then one "code;name" line per dance), &lt;id&gt;_Pa.dat (one line per couple),
    /// &lt;id&gt;_Ru.dat (one heat line per dance) and &lt;id&gt;_Wr.dat (one line per judge, as
    /// SaveJudgeData writes it).
    /// </summary>
    public class DataModel
    {
        public ObservableCollection<Device> Devices { get; private set; }
        public ObservableCollection<Competition> Competitions { get; private set; }
        public ObservableCollection<string> Log { get; private set; }

        public DataModel()
        {
            Devices = new ObservableCollection<Device>();
            Competitions = new ObservableCollection<Competition>();
            Log = new ObservableCollection<string>();
        }

        public static string[] ReadLines(string competitionId, string suffix)
        {
            string file = mobileControlSettings.Default.DataPath + "\\" + competitionId + suffix;
            return File.Exists(file) ? File.ReadAllLines(file, Encoding.Default) : new string[0];
        }

        public void LoadCompetitions()
        {
            if (!Directory.Exists(mobileControlSettings.Default.DataPath))
            {
                Log.Add(string.Format("Data folder {0} not found", mobileControlSettings.Default.DataPath));
                return;
            }
            foreach (var file in Directory.GetFiles(mobileControlSettings.Default.DataPath, "*_Wb.dat").OrderBy(f => f))
            {
                string id = Path.GetFileName(file);
                id = id.Substring(0, id.Length - "_Wb.dat".Length);
                try
                {
                    Competitions.Add(LoadCompetition(id));
                }
                catch (Exception e)
                {
                    Log.Add(string.Format("Competition {0} not loaded: {1}", id, e.Message));
                }
            }
        }

        /// <summary>
        /// A broken couple or judge line is reported in Log and left out; heat lines are taken as
        /// they are.
        /// </summary>
        public Competition LoadCompetition(string id)
        {
            var lines = ReadLines(id, "_Wb.dat");
            var competition = new Competition(id, lines[0]);
            for (int i = 1; i < lines.Length; i++)
            {
                var parts = TPSModel.Model.TPSSplitter(lines[i]);
                competition.Dances.Add(new Dance { Code = parts[0], Name = parts[1], SortOrder = i });
            }
            competition.Couples = new ObservableCollection<Couple>();
            competition.Judges = new ObservableCollection<Judge>();
            foreach (var line in ReadLines(id, "_Pa.dat"))
                Read(id, line, () => competition.Couples.Add(new Couple(line, competition.Type == 1 ? null : competition.Dances)));
            foreach (var line in ReadLines(id, "_Ru.dat"))
                competition.HeatStrings.Add(line);
            foreach (var line in ReadLines(id, "_Wr.dat"))
                Read(id, line, () => competition.Judges.Add(new Judge(id, line)));
            // The devices of a saved selection are made known, so that ReadSelectedDevices finds them.
            foreach (var line in ReadLines(id, "_Devices.dat"))
                GetDevice(line);
            return competition;
        }

        private void Read(string id, string line, Action read)
        {
            try
            {
                read();
            }
            catch (Exception e)
            {
                Log.Add(string.Format("Competition {0}, line \"{1}\" not read: {2}", id, line, e.Message));
            }
        }

        /// <summary>
        /// The device of that name, added when it is new.
        /// </summary>
        public Device GetDevice(string id)
        {
            var device = Devices.FirstOrDefault(d => d.Id == id);
            if (device == null)
            {
                device = new Device { Id = id };
                Devices.Add(device);
            }
            return device;
        }
    }
}
