/*
 * A record of an official's name, country, region and Min that notifies listeners when a value
 * changes. BinaryFormatter writes lists of it to the registry, so it is marked serializable. Each
 * setter does nothing when the new value is ordinally equal to the old one, so unchanged
 * assignments raise no event.
 */
namespace DataModel.Models
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// BinaryFormatter stores the private field names, so renaming a field stops previously saved
    /// data from filling that field.
    /// </summary>
    [Serializable]
    public class SerialiazableOfficial : INotifyPropertyChanged
    {
        private string firstName;
        private string lastName;
        private string country;
        private string region;
        private string min;

        public string FirstName
        {
            get
            {
                return firstName;
            }

            set
            {
                // The ordinal comparison treats a case change such as "smith" to "Smith" as a real
                // change, and null to null as no change.
                if (string.Equals(firstName, value, StringComparison.Ordinal))
                {
                    return;
                }

                firstName = value;
                RaisePropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get
            {
                return lastName;
            }

            set
            {
                if (string.Equals(lastName, value, StringComparison.Ordinal))
                {
                    return;
                }

                lastName = value;
                RaisePropertyChanged("LastName");
            }
        }

        public string Country
        {
            get
            {
                return country;
            }

            set
            {
                if (string.Equals(country, value, StringComparison.Ordinal))
                {
                    return;
                }

                country = value;
                RaisePropertyChanged("Country");
            }
        }

        public string Region
        {
            get
            {
                return region;
            }

            set
            {
                if (string.Equals(region, value, StringComparison.Ordinal))
                {
                    return;
                }

                region = value;
                RaisePropertyChanged("Region");
            }
        }

        public string Min
        {
            get
            {
                return min;
            }

            set
            {
                if (string.Equals(min, value, StringComparison.Ordinal))
                {
                    return;
                }

                min = value;
                RaisePropertyChanged("Min");
            }
        }

        /// <summary>
        /// The field target puts NonSerialized on the event's backing delegate, so subscribers are
        /// not written with the data. After deserialization the event starts with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there are no subscribers, so setters are safe to call before anything
        /// binds.
        /// </summary>
        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
