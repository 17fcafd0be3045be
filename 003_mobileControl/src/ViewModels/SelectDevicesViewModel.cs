/*
 * Holds the available Devices and the SelectedDevices, plus two staging lists that the view fills
 * from the user's highlighted items. AddSelected moves staged devices from Devices to
 * SelectedDevices, and RemoveSelected moves them back. Each then clears its own staging list.
 */
using mobileControl.Model;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace mobileControl.ViewModels
{
    public class SelectDevicesViewModel : ViewModelBase
    {
        private ObservableCollection<Device> selectedDevices;

        public ObservableCollection<Device> Devices
        {
            get;
            set;
        }

        public ObservableCollection<Device> SelectedDevices
        {
            get
            {
                return selectedDevices;
            }
            set
            {
                selectedDevices = value;
                // Raising the change lets the view rebind when SelectDevices replaces this
                // collection with the competition's one.
                RaisePropertyChanged(() => SelectedDevices);
            }
        }

        public ObservableCollection<Device> SelectionListAdd
        {
            get;
            set;
        }
        public ObservableCollection<Device> SelectionListRemove
        {
            get;
            set;
        }

        public ICommand AddSelectedCommand
        {
            get;
            set;
        }
        public ICommand RemoveSelectedCommand
        {
            get;
            set;
        }

        public SelectDevicesViewModel()
        {
            AddSelectedCommand = new RelayCommand(AddSelected);
            RemoveSelectedCommand = new RelayCommand(RemoveSelected);
            Devices = new ObservableCollection<Device>();
            SelectedDevices = new ObservableCollection<Device>();
            SelectionListAdd = new ObservableCollection<Device>();
            SelectionListRemove = new ObservableCollection<Device>();
        }

        private void AddSelected()
        {
            // The loop runs over a copy because removing a device from Devices can deselect it in
            // the view. The selection handler then removes it from SelectionListAdd while the loop
            // is still running.
            foreach (Device d in SelectionListAdd.ToList())
            {
                SelectedDevices.Add(d);
                Devices.Remove(d);
            }
            SelectionListAdd.Clear();
        }

        private void RemoveSelected()
        {
            // Copied for the same reason as in AddSelected: the staging list can change while
            // devices are moved.
            List<Device> items = SelectionListRemove.ToList();
            foreach (Device d in items)
            {
                SelectedDevices.Remove(d);
                Devices.Add(d);
            }
            SelectionListRemove.Clear();
        }
    }
}
