/*
 * A window for moving devices between an available list and a competition's selected list. The
 * constructor takes the view model from DataContext and gives it the competition's own
 * SelectedDevices collection. It then fills Devices with every device from MainWindow.Context that
 * is not already selected. The two selection handlers copy what the user highlights into
 * SelectionListAdd and SelectionListRemove, which the view model's add and remove commands then
 * move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using mobileControl.Model;
using mobileControl.ViewModels;

namespace mobileControl
{
    /// <summary>
    /// Interaction logic for SelectDevices.xaml
    /// </summary>
    public partial class SelectDevices : Window
    {
        private SelectDevicesViewModel viewModel;
        public SelectDevices(Competition competition)
        {
            InitializeComponent();

            viewModel = (SelectDevicesViewModel)this.DataContext;
            // The same collection object is shared, so the view model's add and remove commands
            // change the competition's list directly.
            viewModel.SelectedDevices = competition.SelectedDevices;
            // Cleared so that only devices not yet chosen appear as available.
            viewModel.Devices.Clear();

            foreach (Device dev in MainWindow.Context.Devices)
            {
                if (!viewModel.SelectedDevices.Contains(dev))
                {
                    viewModel.Devices.Add(dev);
                }
            }
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items that are not a Device are skipped in both loops.
            foreach (object item in e.AddedItems)
            {
                Device dev = item as Device;
                if (dev != null)
                {
                    viewModel.SelectionListAdd.Add(dev);
                }
            }

            foreach (object item in e.RemovedItems)
            {
                Device dev = item as Device;
                if (dev != null)
                {
                    viewModel.SelectionListAdd.Remove(dev);
                }
            }
        }

        private void SelectedDevices_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (object item in e.AddedItems)
            {
                Device dev = item as Device;
                if (dev != null)
                {
                    viewModel.SelectionListRemove.Add(dev);
                }
            }

            foreach (object item in e.RemovedItems)
            {
                Device dev = item as Device;
                if (dev != null)
                {
                    viewModel.SelectionListRemove.Remove(dev);
                }
            }
        }

        private void CloseOnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
