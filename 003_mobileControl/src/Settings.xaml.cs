/*
 * A settings dialog bound to the shared mobileControlSettings.Default object. OK copies the three
 * checkbox states into it and saves, while Cancel just closes.
 */
using System.Windows;
using System.Windows.Controls;

using mobileControl.Helper;
using mobileControl.Model;

namespace mobileControl
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();
            this.DataContext = mobileControlSettings.Default;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate checkbox is stored as false.
            mobileControlSettings.Default.AutoLoad =
                    !chkAutoLoad.IsChecked.HasValue ? false : (bool)chkAutoLoad.IsChecked;
            mobileControlSettings.Default.AutoPrint =
                !chkAutoPrint.IsChecked.HasValue ? false : (bool)chkAutoPrint.IsChecked;
            mobileControlSettings.Default.AutoStart =
                !chkAutoStart.IsChecked.HasValue ? false : (bool)chkAutoStart.IsChecked;
            // Without Save the values would stay in memory only.
            mobileControlSettings.Default.Save();

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
