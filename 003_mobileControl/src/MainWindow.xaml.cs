/*
 * Builds the program's one data model at start-up and ties it to the window: the lists are bound
 * to its competitions, devices and log, competitions are loaded with their device selections,
 * device messages are received and processed on the window's thread, and competitions that are
 * ready get their data sent to the judges at once. After that every button works on the
 * competition chosen in the list, either opening a modal dialog for it or sending a command to its
 * judges' devices, and changing the selection rebuilds the couples grid's columns from that
 * competition's judges and dances.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using com.obvevo.XD_Server;
using mobileControl.Helper;
using mobileControl.Model;
using mobileControl.Printing;

namespace mobileControl
{
    /// <summary>
    /// The operator's window: competitions, the chosen competition's judges and couples, the
    /// devices, and a button for each dialog and action.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static and set by the constructor, so it is null until the first window is built and
        /// replaced if another one is built.
        /// </summary>
        public static DataModel Context { get; private set; }

        /// <summary>
        /// Kept for the window's life; its two callbacks, set in the constructor, run on the
        /// window's thread through the Dispatcher.
        /// </summary>
        private readonly AutoConfigThread autoConfigThread;

        public MainWindow()
        {
            Context = new DataModel();
            InitializeComponent();
            ListCompetitions.ItemsSource = Context.Competitions;
            ListDevices.ItemsSource = Context.Devices;
            ListLog.ItemsSource = Context.Log;
            // Runs after the lists are bound, and before the loop below, which works on the
            // competitions it loads.
            Context.LoadCompetitions();
            foreach (var competition in Context.Competitions)
                competition.ReadSelectedDevices(Context);
            // Process runs through Dispatcher.Invoke, so the receive callback waits until the
            // window's thread has handled each message; PrintSheet becomes the auto-print target
            // for signatures.
            CommunicationHandler.StartReceiving(Context, action => Dispatcher.Invoke(action), PrintSheet);
            // A device reported by the access points is marked online by its name; the address
            // argument is not used here.
            autoConfigThread = new AutoConfigThread(mobileControlSettings.Default.AccessPoints,
                (name, address) => Dispatcher.Invoke(() => Context.GetDevice(name).Online = true),
                message => Dispatcher.Invoke(() => Context.Log.Add(message)));
            // Comes last, once receiving has started, so replies from devices that get data now
            // are already processed.
            foreach (var competition in Context.Competitions.Where(c => c.ReadyToLoad))
                SendData(competition);
        }

        private Competition Selected
        {
            // Null when nothing is selected or the item is not a Competition; every handler below
            // checks it first.
            get { return ListCompetitions.SelectedItem as Competition; }
        }

        private static void SendData(Competition competition)
        {
            // The AutoStart setting decides whether each judge's device also gets START right
            // after its DATA.
            foreach (var judge in competition.Judges)
                CommunicationHandler.SendData(competition, judge, mobileControlSettings.Default.AutoStart);
        }

        private static void PrintSheet(Competition competition, Judge judge)
        {
            new JudgingSheet().Print(competition, judge);
        }

        /// <summary>
        /// A column of sums per judge; in a final one per judge and dance, and the judges' A and
        /// B values.
        /// </summary>
        private void Competition_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var competition = Selected;
            // Columns are cleared before the null check, so losing the selection leaves an empty
            // grid.
            ListCouples.Columns.Clear();
            if (competition == null)
                return;
            ListJudges.ItemsSource = competition.Judges;
            ListCouples.ItemsSource = competition.Couples;
            ListCouples.Columns.Add(new DataGridTextColumn { Header = "No", Binding = new Binding("Number") });
            ListCouples.Columns.Add(new DataGridTextColumn { Header = "Couple", Binding = new Binding("NiceName") });
            // One converter of each kind serves all columns; the ConverterParameter picks the key
            // to look up in the bound dictionary.
            var sums = new DictionaryIntItemConverter();
            var values = new DictionaryDoubleItemConverter();
            // Ordered by sign, so the judge columns come out alphabetical whatever the order of
            // Judges.
            foreach (var judge in competition.Judges.OrderBy(j => j.Sign))
            {
                // For a competition of Type 1 each judge gets one column keyed by sign; otherwise,
                // e.g. judge "A" with dances SW and TG gives columns "A SW", "A TG", "A A", "A B",
                // with keys "A_SW", "A_TG" and "A".
                if (competition.Type == 1)
                {
                    ListCouples.Columns.Add(new DataGridTextColumn { Header = judge.Sign, Binding = new Binding("SumMarking") { Converter = sums, ConverterParameter = judge.Sign } });
                    continue;
                }
                foreach (var dance in competition.Dances)
                    ListCouples.Columns.Add(new DataGridTextColumn { Header = judge.Sign + " " + dance.Code, Binding = new Binding("SumMarking") { Converter = sums, ConverterParameter = judge.Sign + "_" + dance.Code } });
                ListCouples.Columns.Add(new DataGridTextColumn { Header = judge.Sign + " A", Binding = new Binding("MarkingsA") { Converter = values, ConverterParameter = judge.Sign } });
                ListCouples.Columns.Add(new DataGridTextColumn { Header = judge.Sign + " B", Binding = new Binding("MarkingsB") { Converter = values, ConverterParameter = judge.Sign } });
            }
            // The total column always comes after all judge columns.
            ListCouples.Columns.Add(new DataGridTextColumn { Header = "Sum", Binding = new Binding("TotalSumMarks") });
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            new Settings { Owner = this }.ShowDialog();
        }

        private void EditJudges_Click(object sender, RoutedEventArgs e)
        {
            new EditJudgesDialog { Owner = this }.ShowDialog();
        }

        private void SettingsCompetition_Click(object sender, RoutedEventArgs e)
        {
            // Dialogs are modal and owned by this window, so they close with it and block it while
            // open.
            if (Selected != null)
                new SettingsCompetition(Selected) { Owner = this }.ShowDialog();
        }

        private void SelectDevices_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                new SelectDevices(Selected) { Owner = this }.ShowDialog();
        }

        private void DeviceAssigning_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                new DeviceAssigning(Selected.Judges) { Owner = this }.ShowDialog();
        }

        private void ChangeJudge_Click(object sender, RoutedEventArgs e)
        {
            var judge = ListJudges.SelectedItem as Judge;
            if (Selected != null && judge != null)
                new ChangeJudgeData(judge, Selected) { Owner = this }.ShowDialog();
        }

        private void SendData_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                SendData(Selected);
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            // Sends only START, so the devices must already hold the data sent by Send data or at
            // start-up.
            if (Selected != null)
                foreach (var judge in Selected.Judges)
                    CommunicationHandler.SendStart(judge.DeviceId, Selected.Id);
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                foreach (var judge in Selected.Judges)
                    CommunicationHandler.ClearDevice(judge.DeviceId, Selected.Id);
        }

        private void MoveJudges_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                new MoveJudge(Selected, null) { Owner = this }.ShowDialog();
        }

        private void AddCouple_Click(object sender, RoutedEventArgs e)
        {
            // The same dialog serves both actions: true here to add a couple, false in
            // MoveCouple_Click to move one.
            if (Selected != null)
                new AddMoveCouple(Selected, true) { Owner = this }.ShowDialog();
        }

        private void MoveCouple_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                new AddMoveCouple(Selected, false) { Owner = this }.ShowDialog();
        }

        private void RemoveCouple_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                new RemoveCouple(Selected) { Owner = this }.ShowDialog();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saves only the selected competition; the others are left as they are.
            if (Selected != null)
                Selected.SaveCompetitionData();
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            if (Selected != null)
                new JudgingSheet().Print(Selected);
        }
    }
}
