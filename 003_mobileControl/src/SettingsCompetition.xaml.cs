/*
 * A dialog whose DataContext is the competition itself, so edits reach the object before OK or
 * Cancel is pressed. The constructor snapshots the marks range and strictness. OK sends the edited
 * config, and Cancel writes the snapshot back.
 */
using System.Windows;
using System.Windows.Controls;

using mobileControl.Helper;
using mobileControl.Model;

namespace mobileControl
{
    /// <summary>
    /// Interaction logic for SettingsCompetition.xaml
    /// </summary>
    public partial class SettingsCompetition : Window
    {
        private int oldFrom;
        private int oldUntil;
        private bool oldStrict;
        private Model.Competition _competition;

        public SettingsCompetition(Model.Competition competition)
        {
            InitializeComponent();

            // Taken before binding starts, because Cancel has no other copy of the values to
            // restore.
            oldFrom = competition.MarksFrom;
            oldUntil = competition.MarksTo;
            oldStrict = competition.MarksStrict;

            _competition = competition;
            this.DataContext = competition;
        }


        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CommunicationHandler.SendConfig(_competition);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only these three fields are restored; other edits made in the window stay in the
            // competition.
            _competition.MarksFrom = oldFrom;
            _competition.MarksTo = oldUntil;
            _competition.MarksStrict = oldStrict;
            this.Close();
        }
    }
}
