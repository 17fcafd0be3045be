using System.ComponentModel;

namespace mobileControl.Model
{
    /// <summary>
    /// Base of the model classes: raises PropertyChanged for the named property.
    /// </summary>
    public class DataObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
