/*
 * Holds the live status of one judging device for display: id, battery, charging and online flags,
 * state, last message type, loaded competition and a timestamp. Most setters raise a change
 * notification only when the value actually changes, while TimeStamp notifies on every assignment.
 * Dance, heat and marks are kept privately and shown together through Statetext, which UpdateState
 * refreshes. Devices compare equal by Id.
 */
using System;

namespace mobileControl.Model
{
    public class Device : DataObject
    {
        private string _id;
        private int _battery;
        private DeviceStates _state;
        private bool _isOnline;
        private bool _isCharging;
        private string _dance;
        private int _marks;
        private int _heat;
        private int _lastMessageType;
        private string _competitionLoaded;

        private DateTime _timeStamp;

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (this._id != value)
                {
                    this._id = value;
                    this.NotifyPropertyChanged("Id");
                }
            }
        }

        public int Battery
        {
            get
            {
                return _battery;
            }
            set
            {
                if (this._battery != value)
                {
                    this._battery = value;
                    this.NotifyPropertyChanged("Battery");
                }
            }
        }

        /// <summary>
        /// Notifies on every set, even when the value is unchanged.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return this._timeStamp;
            }
            set
            {
                this._timeStamp = value;
                this.NotifyPropertyChanged("TimeStamp");
            }
        }


        public DeviceStates State
        {
            get
            {
                return _state;
            }
            set
            {
                if (this._state != value)
                {
                    this._state = value;
                    if (_state == DeviceStates.StartNoData)//[12] Clear Without Heat: This enables the last message to be better controlled. 
                        this.LastMessageType = 0;
                    this.NotifyPropertyChanged("State");
                }
            }
        }

        public bool Online
        {
            get
            {
                return _isOnline;
            }
            set
            {
                if (this._isOnline != value)
                {
                    this._isOnline = value;
                    this.NotifyPropertyChanged("Online");
                }
            }
        }

        public bool IsCharging
        {
            get
            {
                return _isCharging;
            }
            set
            {
                if (this._isCharging != value)
                {
                    this._isCharging = value;
                    this.NotifyPropertyChanged("IsCharging");
                }
            }
        }


        //Used for "alerting" the start of a white or signature 
        public int LastMessageType
        {
            get
            {
                return _lastMessageType;
            }
            set
            {
                if (this._lastMessageType != value)
                {
                    this._lastMessageType = value;
                    this.NotifyPropertyChanged("LastMessageType");
                }
            }
        }

        public string CompetitionLoaded
        {
            get
            {
                return _competitionLoaded;
            }
            set
            {
                if (this._competitionLoaded != value)
                {
                    this._competitionLoaded = value;
                    this.NotifyPropertyChanged("CompetitionLoaded");
                }
            }
        }

        /// <summary>
        /// Built from the values last passed to UpdateState, such as "W, Heat 2, Marks 6". Before
        /// any update the dance part is empty and heat and marks are 0.
        /// </summary>
        public string Statetext
        {
            get { return String.Format("{0}, Heat {1}, Marks {2}", _dance, _heat, _marks); }

        }

        /// <summary>
        /// Raises a change for Statetext only when one of the three values differs, because
        /// Statetext has no setter of its own.
        /// </summary>
        public void UpdateState(string dance, int heat, int marks)
        {
            if (this._dance != dance || heat != _heat || marks != _marks)
            {
                this._dance = dance;
                this._heat = heat;
                this._marks = marks;
                this.NotifyPropertyChanged("Statetext");
            }
        }

        /// <summary>
        /// Two devices are equal when their Ids are equal, and a device with a null Id equals
        /// nothing, not even itself. Contains and Remove on an ObservableCollection such as
        /// SelectedDevices use this comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Device))
                return false;
            if (this.Id == null)
                return false;
            Device d = (Device)obj;
            return this.Id.Equals(d.Id);
        }




    }
}
