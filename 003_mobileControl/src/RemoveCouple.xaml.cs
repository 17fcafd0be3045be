/*
 * Dialog that sends a remove-couple command for a typed couple number and a chosen dance. Invalid
 * input marks the dance list or the number box with a red border and keeps the window open. The
 * command is sent even when the couple is not in the local list. The couple is removed locally
 * only when the first dance is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using mobileControl.Model;
using mobileControl.Helper;

namespace mobileControl
{
    /// <summary>
    /// Interaction logic for RemoveCouple.xaml
    /// </summary>
    public partial class RemoveCouple : Window
    {
        private Competition _competition;

        public RemoveCouple(Competition competition)
        {
            InitializeComponent();
            _competition = competition;

            ListDance.ItemsSource = competition.Dances;
            ListDance.DisplayMemberPath = "Name";
            ListDance.SelectedValuePath = "SortOrder";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int number;
            // Validation stops at the first problem, so only one red border is shown at a time.
            if (ListDance.SelectedIndex == -1)
            {
                ListDance.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else if (!Int32.TryParse(txtNumber.Text,out number))
            {
                txtNumber.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                // SingleOrDefault throws if two couples share the number.
                Couple c = _competition.Couples.SingleOrDefault(n => n.Number == number);
                if (c == null)
                {
                    MessageBox.Show("Couple not found in list but remove command will send (again?) to the devices", "Missing", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                // The dance is sent as its 1-based list position, not the SortOrder used as the
                // selected value path.
                CommunicationHandler.RemoveCouple(_competition, txtNumber.Text, ListDance.SelectedIndex+1);

                // Only a removal from the first dance drops the couple from the local competition
                // list.
                if ((c != null) && (ListDance.SelectedIndex == 0))
                {
                    _competition.Couples.Remove(c);
                }

                this.Close();
            }
        }
    }
}
