/*
 * Holds one judge's identity, device link and signature, and turns them into a status text and a
 * sync-file row. A judge is built either from explicit names or from one delimited line split by
 * TPSModel.Model.TPSSplitter, which also yields the device id, language, pin and signature
 * strokes. State resolves the assigned Device from MainWindow.Context on first read and then maps
 * its online flag, loaded competition and DeviceStates value to a display string. Device changes
 * are forwarded as State notifications, so bound views refresh whenever the device does.
 * GetCSVData writes the same field order the line constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using mobileControl.Helper;



namespace mobileControl.Model
{
    /// <summary>
    /// The judge model
    /// </summary>
    public class Judge : DataObject
    {
        #region Privates
        /// <summary>
        /// Set only by the line constructor; State compares it with the competition the device
        /// reports as loaded.
        /// </summary>
        private string _competitionId = null;
        private string _deviceId = null;
        private Device _device = null;
        private bool _completeMarking = false;
        private bool _signatureReceived = false;
        #endregion

        #region Publics
        /// <summary>Signature</summary>
        public string Sign { get; set; }

        /// <summary>Firstname</summary>
        public string FirstName { get; set; }

        /// <summary>Lastname</summary>
        public string LastName { get; set; }

        /// <summary>Country</summary>
        public string Country { get; set; }

        /// <summary>Chapter</summary>
        public string Chapter { get; set; }

        /// <summary>Temp Sum Of Marks</summary>
        public int SumOfMarks { get; set; }

        /// <summary>Language</summary>
        public int Language { get; set; }

        /// <summary>Pin</summary>
        public string Pin { get; set; }

        /// <summary>Judge's Signature</summary>
        public List<Coordinate> Signature { get; set; }

        /// <summary>The Id of the assigned MobileDevice</summary>
        public string DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                // Notifies only on a real change, so assigning the same id again raises no event.
                if (_deviceId != value)
                {
                    _deviceId = value;
                    NotifyPropertyChanged("DeviceId");
                }
            }
        }

        /// <summary>The assigned MobileDevice</summary>
        public Device Device
        {
            get
            {
                return _device;
            }
            set
            {
                if (_device != value)
                {
                    // The handler moves from the previous device to the new one.
                    if (_device != null)
                        _device.PropertyChanged -= new PropertyChangedEventHandler(Device_PropertyChanged);
                    _device = value;
                    if (value != null)
                        _device.PropertyChanged += new PropertyChangedEventHandler(Device_PropertyChanged);
                    // State is raised too because its text is computed from the device and is
                    // never stored.
                    NotifyPropertyChanged("Device");
                    NotifyPropertyChanged("State");
                }
            }
        }
        /// <summary>Is the competition finished.</summary>
        public bool CompleteMarking
        {
            get
            {
                return _completeMarking;
            }
            set
            {
                if (_completeMarking != value)
                {
                    _completeMarking = value;
                    NotifyPropertyChanged("CompleteMarking");
                }
            }
        }
        /// <summary>Was Signature received.</summary>
        public bool SignatureReceived
        {
            get
            {
                return _signatureReceived;
            }
            set
            {
                if (_signatureReceived != value)
                {
                    _signatureReceived = value;
                    NotifyPropertyChanged("SignatureReceived");
                }
            }
        }

        /// <summary>Refresh the State (NiceName) property</summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the subscribed device can change the text State returns, so
            // the event is re-raised as a State change.
            NotifyPropertyChanged("State");
        }

        /// <summary>Convienient ToString (for the combobox)</summary>
        /// <returns>string</returns>
        public string NiceName
        {
            get
            {
                // For Sign "A", FirstName "First" and LastName "Last" this gives "(A) - First
                // Last".
                return String.Format("({0}) - {1} {2}", Sign, FirstName, LastName);
            }
        }

        /// <summary>Current state</summary>
        public string State
        {
            get
            {
                // The checks run in a fixed order: no id, unknown id, offline, other competition,
                // then the device state, and the first match wins.
                if ((Device == null) && (String.IsNullOrWhiteSpace(DeviceId)))
                {
                    return "No Device";
                }
                else
                {
                    // The lookup below assigns through the Device setter, so the first read of
                    // State subscribes to that device and raises Device and State notifications
                    // from inside the getter.
                    if ((Device == null) && (!String.IsNullOrWhiteSpace(DeviceId)))
                    {
                        // There is a device assigned but Device is not set yet

                        // search for device in context
                        Device = MainWindow.Context.Devices.FirstOrDefault(d => (d.Id == DeviceId));

                        if (Device == null)
                        {
                            return "Device not present";
                        }
                    }

                    // at this point we have a assigned device!
                    if (!Device.Online)
                    {
                        return "Device is offline";
                    }
                    else
                    {
                        // A device with no competition loaded passes this check. When the judge
                        // came from the four-argument constructor, _competitionId is null, so any
                        // non-empty loaded id counts as another competition.
                        if (!String.IsNullOrEmpty(Device.CompetitionLoaded) && (Device.CompetitionLoaded != _competitionId))
                        {
                            // The device is online and has data loaded but not for this couple (so other data loaded)
                            return "Device used in other competition";
                        }
                        else
                        {
                            // At this point the device is online and is assigned to this competition
                            if ((Device.State == DeviceStates.MarkingQualification) || (Device.State == DeviceStates.MarkingFinal))
                            {
                                // In both marking states the device supplies its own text rather
                                // than a fixed label.
                                return Device.Statetext;
                            }
                            else
                            {
                                switch (Device.State)
                                {
                                    case DeviceStates.StartNoData:
                                        return "Cleared";
                                    case DeviceStates.StartDataLoaded:
                                        return "Start, data loaded";
                                    case DeviceStates.StartRelease:
                                        return "Ready for judging";
                                    case DeviceStates.StartOldData:
                                        return "Start, old data available";
                                    case DeviceStates.Signature:
                                        return "Doing signature";
                                    case DeviceStates.FinalDanceConfirmed:
                                        return "Final, dance confirmed";
                                    case DeviceStates.FinalAllPlacesSet:
                                        return "Final, all places set";
                                    case DeviceStates.Message:
                                        return "A message is shown";
                                    case DeviceStates.LanguageSelection:
                                        return "Language selection";
                                }

                                // States not listed in the switch show as an empty string.
                                return "";
                            }
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sign">Signature</param>
        /// <param name="firstname">Firstname</param>
        /// <param name="lastname">Lastname</param>
        /// <param name="country">Country</param>
        public Judge(string sign, string firstname, string lastname, string country)
        {
            FirstName = firstname;
            LastName = lastname;
            Country = country;
            Sign = sign;
        }

        /// <summary>
        /// Judge constructor from special TPS SS Teller line
        /// </summary>
        /// <param name="competitionId">Id of the competition</param>
        /// <param name="line">String received by TPS to identify a judge</param>
        public Judge(string competitionId, string line)
        {
            // Field order is sign, first name, last name, country, chapter, device id, language,
            // signature, pin; indices 0 to 6 must exist or the array access throws.
            string[] data = TPSModel.Model.TPSSplitter(line);
            Sign = data[0];
            FirstName = data[1];
            LastName = data[2];
            Country = data[3];
            Chapter = data[4];
            DeviceId = data[5];
            // int.Parse throws on an empty or non-numeric language field.
            Language = int.Parse(data[6]);
            // A line with fewer than nine fields has no pin.
            Pin = data.Length > 8 ? data[8] : "";
            _competitionId = competitionId;

            // The list is created before the early returns, so a judge from this constructor
            // always has a non-null, possibly empty, Signature.
            Signature = new List<Coordinate>();

            if (data.Length < 8) return;
            // The signature field is itself a delimited list: competition id, sign, stroke count,
            // then four numbers per stroke.
            string[] signature = TPSModel.Model.TPSSplitter(data[7]);
            // Fewer than three parts means there is no stroke count, and the signature stays
            // empty.
            if (signature.Count() < 3) return;

            int numberlines = 0;
            // A non-numeric count leaves the list empty instead of throwing.
            if (!Int32.TryParse(signature[2], out numberlines)) return;

            // Stroke i reads indices 4i+3 to 4i+6, so a count of 2 reads indices 3 to 10 and needs
            // at least 11 parts; Double.Parse uses the current culture.
            for (int i = 0; i < numberlines; i++)
            {
                Coordinate c = new Coordinate
                {
                    X1 = Double.Parse(signature[i * 4 + 3]),
                    Y1 = Double.Parse(signature[i * 4 + 4]),
                    X2 = Double.Parse(signature[i * 4 + 5]),
                    Y2 = Double.Parse(signature[i * 4 + 6])
                };
                Signature.Add(c);
            }

        }

        /// <summary>Build a string for TPS Sync Files</summary>
        /// <returns>String with correct format</returns>
        public string GetCSVData(string competitionId)
        {
            string sig = "";

            // An empty signature leaves sig as "", which is written as an empty quoted field.
            if (Signature.Count() > 0)
            {
                // Inner quotes are doubled because the whole block is later placed inside one
                // quoted field. Competition "C1", sign "A" and one stroke (1,2,3,4) give
                // ""C1"";""A"";1;""1;2;3;4"";
                sig = string.Format("\"\"{0}\"\";\"\"{1}\"\";{2}", competitionId, Sign, Signature.Count());
                foreach (Coordinate c in Signature)
                {
                    sig += string.Format(";\"\"{0};{1};{2};{3}\"\"", c.X1, c.Y1, c.X2, c.Y2);
                }
                sig += ";";
            }

            // The device id prefers the resolved Device over the stored DeviceId. An empty pin is
            // written as a quoted empty field, and two empty quoted fields close the row.
            return string.Format("{0};{1};{2};{3};{4};{5};{6};\"{7}\";{8};\"\";\"\"", Sign, FirstName, LastName, Country, Chapter, Device != null ? Device.Id : DeviceId, Language, sig, string.IsNullOrEmpty(Pin) ? "\"\"" : Pin);
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is Judge)) return false;

            Judge other = (Judge)obj;
            // Two judges are equal when their Sign strings match; names and device are ignored.
            return Sign.Equals(other.Sign);
        }
        #endregion
    }
}
