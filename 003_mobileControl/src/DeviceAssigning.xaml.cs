/*
 * Shows a dialog that links a list of judges to devices, one device per judge. It keeps a pool of
 * free devices: every known device except those already held by one of the given judges. A single
 * click handler, dispatched on the sender's control name, assigns a device to one judge, assigns
 * devices in order to all judges starting at a selected device, or removes assignments. Every
 * change returns a freed device to the pool and removes a newly taken one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using mobileControl.Helper;
using mobileControl.Model;

namespace mobileControl
{
    /// <summary>
    /// Interaction logic for DeviceAssigning.xaml
    /// </summary>
    public partial class DeviceAssigning : Window
    {
	    /// <summary>
	    /// Same collection the caller passed in, so changes to the judges are seen by the caller.
	    /// </summary>
	    private ObservableCollection<Judge> _judges;
		private ObservableCollection<Device> devices;
        public DeviceAssigning(ObservableCollection<Judge> judges)
        {
            InitializeComponent();
	        _judges = judges;
            ListJudges.ItemsSource = judges;

            devices = new ObservableCollection<Device>();
            
            foreach (var device in MainWindow.Context.Devices)
                devices.Add(device);

            foreach (var judge in judges)
            {
                if (judge.Device != null)
                    devices.Remove(judge.Device);
            }
            ListDevices.ItemsSource = devices;
        }

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Shared by the buttons and the device grid; the sender's Name picks the action, and any
		/// other name does nothing.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var name = "";
			if (sender is Button)
			{
				name = ((Button)sender).Name;
			}
			else if (sender is DataGrid)
			{
				name = ((DataGrid)sender).Name;
			}
			// This switch only checks that the needed selection exists; the actions themselves
			// follow below.
			switch (name)
			{
				case "btnAssign":
				case "ListDevices":
				case "btnAssignFrom":
					if (ListDevices.SelectedItem == null)
						return;
					break;

				case "btnUnassignAll":
					// Every judge's device goes back to the pool before both the Device and
					// DeviceId are cleared.
					foreach (var judge in _judges)
					{
						if (judge.Device != null)
							devices.Add(judge.Device);
						judge.DeviceId = null;
						judge.Device = null;
					}
					return;

				case "btnUnassign":
					if (ListJudges.SelectedItem == null)
						return;
					break;
				default:
			        return;
			}

			if (name == "ListDevices" || name == "btnAssignFrom")
			{
                // Judges get devices in list order, starting at the selected one. With a pool [D1,
                // D2, D3], D2 selected and judges J1 to J3 without devices, J1 gets D2 and J2 gets
                // D3. The index then reaches the pool size, so the loop stops and J3 stays without
                // a device.
                int number = devices.IndexOf((Device)ListDevices.SelectedItem);
                var used = new List<Device>();
                foreach (var judge in _judges)
                {
                    // A judge's old device is added to the end of the pool, so later judges in the
                    // same pass can receive it.
                    if (judge.Device != null)
                        devices.Add(judge.Device);
                    judge.DeviceId = devices[number].Id;
                    judge.Device = devices[number];
                    used.Add(devices[number]);
                    number++;
                    if (number == devices.Count)
                    {
                       foreach (var device in used)
                       {
                           devices.Remove(device);
                       }
                        break;
                    }
                }

                // Used devices leave the pool only after the loop, so the indexes stay stable
                // while devices are handed out.
                foreach (var device in used)
                {
                    devices.Remove(device);
                }
				return;
			}

			if (name == "btnAssign")
			{
				if (ListJudges.SelectedItem == null)
					return;


				var judge = (Judge)ListJudges.SelectedItem;
				var device = (Device)ListDevices.SelectedItem;

				if (judge.Device != null)
					devices.Add(judge.Device);
				judge.DeviceId = device.Id;
				judge.Device = device;


				devices.Remove(device);
			}
			else if (name == "btnUnassign")
			{
				var judge = (Judge)ListJudges.SelectedItem;
				if (judge.Device != null)
					devices.Add(judge.Device);

				judge.DeviceId = null;
				judge.Device = null;
			}
		}
    }
}
