/*
 * Shows a dialog that adds a couple to a competition or moves one into a chosen dance and heat,
 * depending on the constructor flag. The constructor fills the dance list from the competition and
 * builds heat labels from the first heat string. The OK handler checks the selections and the
 * number, updates the couple list in add mode, and sends the change to devices through
 * CommunicationHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using mobileControl.Helper;
using mobileControl.Model;


namespace mobileControl
{
	/// <summary>
	/// Interaction logic for AddMoveCouple.xaml
	/// </summary>
	public partial class AddMoveCouple : Window
	{
		private Competition _competition;

		/// <summary>
		/// True for add mode, false for move mode; it picks which branch the OK handler runs.
		/// </summary>
		private bool _modeAdd;

		public AddMoveCouple(Competition competition, bool AddCouple)
		{
			InitializeComponent();
			_competition = competition;
			ListDance.ItemsSource = competition.Dances;
			ListDance.DisplayMemberPath = "Name";
			// The list shows dance names, but the OK handler sends the 1-based position
			// (SelectedIndex + 1), not this SortOrder value.
			ListDance.SelectedValuePath = "SortOrder";

			if (AddCouple)
			{
				_modeAdd = true;
				this.Title = "Add a Couple";
			}
			else
			{
				_modeAdd = false;
				this.Title = "Move a Couple";
			}

			// The first part of the split heat string is skipped, so a string that splits into 4
			// parts gives 3 entries, "1. Heat" to "3. Heat". With no heat strings the heat list
			// stays empty and OK can never pass its heat check.
			int heatCount = 0;
			if (competition.HeatStrings.Count > 0)
			{
				string[] heats = TPSModel.Model.TPSSplitter(competition.HeatStrings[0]);
				heatCount = heats.Count() - 1;
			}

			if (heatCount > 0)
			{
			    var heats = new List<string>();
				for (int i = 1; i <= heatCount; i++)
					heats.Add(string.Format("{0}. Heat", i));

				ListHeat.ItemsSource = heats;
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{

			// Each failed check marks the control with a red border and returns without closing,
			// so the user can correct the input and press OK again.
			if (ListDance.SelectedIndex == -1)
			{
				ListDance.BorderBrush = new SolidColorBrush(Colors.Red);
				return;
			}
			if (ListHeat.SelectedIndex == -1)
			{
				ListHeat.BorderBrush = new SolidColorBrush(Colors.Red);
				return;				
			}
			if (_modeAdd)
			{
			    int number;
                
                if (int.TryParse(txtNumber.Text, out number))
				{
					var couple = _competition.Couples.SingleOrDefault(c => c.Number == number);
					if (couple == null)
					{
						// Competitions of Type 1 get a couple with no dance list; other types pass
						// the competition's dances to the new couple.
						_competition.Couples.Add(new Couple(_competition.Type == 1 ? null : _competition.Dances){Number = number});
					}
					else
					{
						MessageBox.Show("Couple allredy exists, but will resend couple to the devices", "Allready existing couple", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}

					// This runs for both new and existing couples, so an existing number is sent
					// to the devices again without a second list entry.
					CommunicationHandler.AddCouple(_competition, txtNumber.Text, ListDance.SelectedIndex + 1, ListHeat.SelectedIndex + 1);
				}
				else
				{
					txtNumber.BorderBrush = new SolidColorBrush(Colors.Red);
					return;
				}
			}
			else
			{
				int number;
				if (int.TryParse(txtNumber.Text, out number))
				{
					// In move mode the number is parsed only to check it; the raw text goes to
					// MoveCouple and the local couple list is not changed.
					CommunicationHandler.MoveCouple(_competition, txtNumber.Text, ListDance.SelectedIndex + 1, ListHeat.SelectedIndex + 1);
				}
				else
				{
					txtNumber.BorderBrush = new SolidColorBrush(Colors.Red);
					return;
				}
			}

			Close();
		}
	}
}
