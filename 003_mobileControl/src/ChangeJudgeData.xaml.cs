/*
 * Shows a dialog for one judge in a competition, bound to that judge, where a device can be
 * assigned and data sent to it. The selectable devices are all known devices minus any already
 * held by a judge of this competition, and assigning keeps that pool current. The other buttons
 * clear the judge's device, send the competition data and then a start signal, or open the
 * move-judge dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using mobileControl.Helper;
using mobileControl.Model;


namespace mobileControl
{
	/// <summary>
	/// Interaction logic for ChangeJudgeData.xaml
	/// </summary>
	public partial class ChangeJudgeData : Window
	{
		private readonly Judge judge;
		private readonly Competition competition;
		/// <summary>
		/// Pool of unassigned devices that the device list shows; the click handlers add and remove
		/// entries as devices change hands.
		/// </summary>
		private readonly ObservableCollection<Device> devices;

		public ChangeJudgeData(Judge judge, Competition competition)
		{
			InitializeComponent();
			try
			{
				this.judge = judge;
				this.competition = competition;
				this.DataContext = judge;
				devices = new ObservableCollection<Device>();

				foreach (var device in MainWindow.Context.Devices)
					devices.Add(device);
				
				// Devices held by any judge in this competition are taken out, so one device
				// cannot be offered to two judges.
				foreach (var competitionJudge in competition.Judges)
				{
					
					if (competitionJudge.Device != null)
						devices.Remove(competitionJudge.Device);



				}
				ListDevices.ItemsSource = devices;

			}
			catch (Exception)
			{

			}

		}

		private void btnAssignNew_Click(object sender, RoutedEventArgs e)
		{
			if (ListDevices.SelectedItem == null)
				return;

			// The judge's previous device goes back into the pool before the new one is taken, so
			// it can be chosen again.
			if (judge.Device != null)
				devices.Add(judge.Device);

			judge.Device = (Device)ListDevices.SelectedItem;
			judge.DeviceId = judge.Device.Id;
			devices.Remove(judge.Device);
		}


		private void btnClearDevice_Click(object sender, RoutedEventArgs e)
		{
			CommunicationHandler.ClearDevice(judge.DeviceId, competition.Id);
		}

		private void btnSendData_Click(object sender, RoutedEventArgs e)
		{
			// Data is sent before the start signal, so the device has the competition data when it
			// is told to start.
			CommunicationHandler.SendData(competition, judge, false);

			CommunicationHandler.SendStart(judge.DeviceId, competition.Id);
		}

		private void btnMoveJudge_Click(object sender, RoutedEventArgs e)
		{
			var window = new MoveJudge(competition, judge);
			window.ShowDialog();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
