/*
 * Base class that raises PropertyChanged for a named property; the handler field is excluded from
 * serialization, so subscribers are not serialized with the object.
 */
namespace General
{
    using System;
    using System.ComponentModel;

    [Serializable]
    public class NotificationObject : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove
            {
                if (this.propertyChanged != null)
                {
                    this.propertyChanged -= value;
                }
            }
        }

        /// <summary>
        /// Subclasses call this after changing a property; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
