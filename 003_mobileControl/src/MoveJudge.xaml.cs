/*
 * Dialog that lets the user pick a dance and sends a move command through CommunicationHandler,
 * either for one judge's device or, when no judge is given, for the whole competition. The dance
 * list is bound to the competition's dances, and the chosen item's SortOrder is the value sent.
 * The window closes after a command is sent; without a selection it shows an error and stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using mobileControl.Model;
using mobileControl.Helper;

namespace mobileControl
{
    /// <summary>
    /// Interaction logic for MoveJudge.xaml
    /// </summary>
    public partial class MoveJudge : Window
    {
        private Competition _competition;
        private Judge _judge;

        public MoveJudge(Competition competition, Judge judge)
        {
            InitializeComponent();
            _judge = judge;
            _competition = competition;

            ListDance.ItemsSource = competition.Dances;
            ListDance.DisplayMemberPath = "Name";
            // SelectedValue is therefore the dance's SortOrder, which btnOk_Click casts to int.
            ListDance.SelectedValuePath = "SortOrder";

            if (judge != null)
            {
                Title = "Move Judge " + judge.NiceName;
            }

            // The heat count is the number of fields in the first heat string minus one; with no
            // heat strings it stays 0.
            int numberOfHeats = 0;
            if (competition.HeatStrings.Count > 0)
            {
                string[] heatdata = TPSModel.Model.TPSSplitter(competition.HeatStrings[0]);
                numberOfHeats = heatdata.Count() - 1;
            }

            if (numberOfHeats > 0)
            {
                List<string> heats = new List<string>();
                for (int i = 1; i <= numberOfHeats; i++)
                {
                    heats.Add(String.Format("{0}. Heat",i ));
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (ListDance.SelectedIndex == -1)
            {
                MessageBox.Show("Please select a dance!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // A null judge means the dialog was opened for all judges, so the competition-wide
                // move is sent instead of one addressed to a single device id.
                if (_judge == null)
                {
                    CommunicationHandler.MoveJudges(_competition, (int)ListDance.SelectedValue, 1);
                }
                else
                {
                    CommunicationHandler.MoveJudge(_judge.DeviceId, _competition.Id, (int)ListDance.SelectedValue, 1);
                }

                // Close happens only after a command was sent; the error path above keeps the
                // window open.
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
