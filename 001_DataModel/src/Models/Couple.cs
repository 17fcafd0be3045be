/*
 * Holds one starting entry (a couple, a single dancer or a team) with its names, identifiers,
 * country data and ranking figures, and tells bound views when any of these change. Every property
 * setter compares the new value with the stored one and returns early when they match, so
 * PropertyChanged fires only for real changes. NiceName is computed and has no field of its own.
 * The setters of the four name properties and of IsSingle and IsTeam raise it explicitly so that
 * views showing it refresh. Participants links the entry to its Participant records and starts as
 * an empty list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataModel.Models
{
    public class Couple:INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the notifying properties; being private, they are written only by the
        /// setters and the constructor, so change events stay in step with the stored values.
        /// </summary>
        private int _id;
        private string _firstMan;
        private string _lastMan;
        private string _firstWoman;
        private string _lastWoman;
        private string _minMan;
        private string _minWoman;
        private int? _number;
        private string _country;
        private string _externalId;
        private string _region;
        private bool _isTeam;
        private int _currentRankingPoints;
        private int _currentNumberOfPlacements;
        private int _currentRankingPlace;
        private bool _isSingle;
        private string _athleteIdMan;
        private string _athleteIdWoman;
        private string _teamId;
        private string _longTVNameMan;
        private string _longTVNameWoman;
        private string _shortTVNameMan;
        private string _shortTVNameWoman;
        private string _nOCCodeMan;
        private string _nOCCodeWoman;
        private int _numberInEvent;
        private ICollection<Participant> _participants;

        /// <summary>
        /// Starts with an empty Participants list rather than null so callers can add to it at
        /// once; the field is set directly, so no PropertyChanged is raised during construction.
        /// </summary>
        public Couple()
        {
            _participants = new List<Participant>();
        }
        /// <summary>
        /// Value comparison: writing the Id already stored is a no-op and raises nothing.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Ordinal comparison is case-sensitive, so changing "smith" to "Smith" counts as a change
        /// while null to null does not, and null to "" does; NiceName is raised as well because its
        /// getter reads this value.
        /// </summary>
        public string FirstMan
        {
            get { return _firstMan; }
            set
            {
                if (string.Equals(_firstMan, value, System.StringComparison.Ordinal)) return;
                _firstMan = value;
                //Necessary to update DataGrids:
                OnPropertyChanged("NiceName");
                OnPropertyChanged("FirstMan");
            }
        }

        /// <summary>
        /// Same pattern as FirstMan; LastMan feeds the single and couple forms of NiceName but not
        /// the team form.
        /// </summary>
        public string LastMan
        {
            get { return _lastMan; }
            set
            {
                if (string.Equals(_lastMan, value, System.StringComparison.Ordinal)) return;
                _lastMan = value;
                //Necessary to update DataGrids:
                OnPropertyChanged("NiceName");
                OnPropertyChanged("LastMan");
            }
        }

        /// <summary>
        /// FirstWoman and LastWoman appear only in the couple form of NiceName, yet their setters
        /// raise NiceName even when IsSingle or IsTeam hides them.
        /// </summary>
        public string FirstWoman
        {
            get { return _firstWoman; }
            set
            {
                if (string.Equals(_firstWoman, value, System.StringComparison.Ordinal)) return;
                _firstWoman = value;
                //Necessary to update DataGrids:
                OnPropertyChanged("NiceName");
                OnPropertyChanged("FirstWoman");
            }
        }

        public string LastWoman
        {
            get { return _lastWoman; }
            set
            {
                if (string.Equals(_lastWoman, value, System.StringComparison.Ordinal)) return;
                _lastWoman = value;
                //Necessary to update DataGrids:
                OnPropertyChanged("NiceName");
                OnPropertyChanged("LastWoman");
            }
        }

        /// <summary>
        /// Unlike the name properties, MINMan and MINWoman do not raise NiceName, since its getter
        /// does not read them.
        /// </summary>
        public string MINMan
        {
            get { return _minMan; }
            set
            {
                if (string.Equals(_minMan, value, System.StringComparison.Ordinal)) return;
                _minMan = value;
                OnPropertyChanged("MINMan");
            }
        }

        public string MINWoman
        {
            get { return _minWoman; }
            set
            {
                if (string.Equals(_minWoman, value, System.StringComparison.Ordinal)) return;
                _minWoman = value;
                OnPropertyChanged("MINWoman");
            }
        }

        /// <summary>
        /// Lifted nullable comparison: null equals null and is skipped, while null versus 0 counts
        /// as a change and raises the event.
        /// </summary>
        public int? Number
        {
            get { return _number; }
            set
            {
                if (_number == value) return;
                _number = value;
                OnPropertyChanged("Number");
            }
        }

        /// <summary>
        /// Country, ExternalId and Region follow the ordinal-compare pattern and feed no computed
        /// property.
        /// </summary>
        public string Country
        {
            get { return _country; }
            set
            {
                if (string.Equals(_country, value, System.StringComparison.Ordinal)) return;
                _country = value;
                OnPropertyChanged("Country");
            }
        }

        public string ExternalId
        {
            get { return _externalId; }
            set
            {
                if (string.Equals(_externalId, value, System.StringComparison.Ordinal)) return;
                _externalId = value;
                OnPropertyChanged("ExternalId");
            }
        }

        public string Region
        {
            get { return _region; }
            set {
                if (string.Equals(_region, value, System.StringComparison.Ordinal)) return;
                _region = value;
                OnPropertyChanged("Region");
            }
        }

        /// <summary>
        /// IsTeam raises NiceName because the getter branches on it; a team shows only FirstMan.
        /// </summary>
        public bool IsTeam
        {
            get { return _isTeam; }
            set {
                if (_isTeam == value) return;
                _isTeam = value;
                OnPropertyChanged("NiceName");
                OnPropertyChanged("IsTeam");
            }
        }

        /// <summary>
        /// The ranking figures accept any int with no range check; setting the value already stored
        /// raises nothing.
        /// </summary>
        public int CurrentRankingPoints
        {
            get { return _currentRankingPoints; }
            set
            {
                if (_currentRankingPoints == value) return;
                _currentRankingPoints = value;
                OnPropertyChanged("CurrentRankingPoints");
            }
        }

        public int CurrentNumberOfPlacements
        {
            get { return _currentNumberOfPlacements; }
            set
            {
                if (_currentNumberOfPlacements == value) return;
                _currentNumberOfPlacements = value;
                OnPropertyChanged("CurrentNumberOfPlacements");
            }
        }

        public int CurrentRankingPlace
        {
            get { return _currentRankingPlace; }
            set
            {
                if (_currentRankingPlace == value) return;
                _currentRankingPlace = value;
                OnPropertyChanged("CurrentRankingPlace");
            }
        }

        /// <summary>
        /// IsSingle is checked before IsTeam in NiceName, so when both are true the single form
        /// wins; both setters therefore raise NiceName.
        /// </summary>
        public bool IsSingle
        {
            get { return _isSingle; }
            set
            {
                if (_isSingle == value) return;
                _isSingle = value;
                OnPropertyChanged("NiceName");
                OnPropertyChanged("IsSingle");
            }
        }

        /// <summary>
        /// The identifier and TV-name properties down to NOC_Code_Woman raise only their own name;
        /// each event string matches its property name exactly, underscores included, which
        /// bindings by name rely on.
        /// </summary>
        public string Athlete_Id_Man
        {
            get { return _athleteIdMan; }
            set
            {
                if (string.Equals(_athleteIdMan, value, System.StringComparison.Ordinal)) return;
                _athleteIdMan = value;
                OnPropertyChanged("Athlete_Id_Man");
            }
        }

        public string Athlete_Id_Woman
        {
            get { return _athleteIdWoman; }
            set
            {
                if (string.Equals(_athleteIdWoman, value, System.StringComparison.Ordinal)) return;
                _athleteIdWoman = value;
                OnPropertyChanged("Athlete_Id_Woman");
            }
        }

        public string Team_Id
        {
            get { return _teamId; }
            set
            {
                if (string.Equals(_teamId, value, System.StringComparison.Ordinal)) return;
                _teamId = value;
                OnPropertyChanged("Team_Id");
            }
        }

        public string Long_TV_Name_Man
        {
            get { return _longTVNameMan; }
            set
            {
                if (string.Equals(_longTVNameMan, value, System.StringComparison.Ordinal)) return;
                _longTVNameMan = value;
                OnPropertyChanged("Long_TV_Name_Man");
            }
        }

        public string Long_TV_Name_Woman
        {
            get { return _longTVNameWoman; }
            set
            {
                if (string.Equals(_longTVNameWoman, value, System.StringComparison.Ordinal)) return;
                _longTVNameWoman = value;
                OnPropertyChanged("Long_TV_Name_Woman");
            }
        }

        public string Short_TV_Name_Man
        {
            get { return _shortTVNameMan; }
            set
            {
                if (string.Equals(_shortTVNameMan, value, System.StringComparison.Ordinal)) return;
                _shortTVNameMan = value;
                OnPropertyChanged("Short_TV_Name_Man");
            }
        }

        public string Short_TV_Name_Woman
        {
            get { return _shortTVNameWoman; }
            set
            {
                if (string.Equals(_shortTVNameWoman, value, System.StringComparison.Ordinal)) return;
                _shortTVNameWoman = value;
                OnPropertyChanged("Short_TV_Name_Woman");
            }
        }

        public string NOC_Code_Man
        {
            get { return _nOCCodeMan; }
            set
            {
                if (string.Equals(_nOCCodeMan, value, System.StringComparison.Ordinal)) return;
                _nOCCodeMan = value;
                OnPropertyChanged("NOC_Code_Man");
            }
        }

        public string NOC_Code_Woman
        {
            get { return _nOCCodeWoman; }
            set
            {
                if (string.Equals(_nOCCodeWoman, value, System.StringComparison.Ordinal)) return;
                _nOCCodeWoman = value;
                OnPropertyChanged("NOC_Code_Woman");
            }
        }

        /// <summary>
        /// NumberInEvent is a plain int beside the nullable Number, so it reads 0 until set.
        /// </summary>
        public int NumberInEvent
        {
            get { return _numberInEvent; }
            set
            {
                if (_numberInEvent == value) return;
                _numberInEvent = value;
                OnPropertyChanged("NumberInEvent");
            }
        }

        /// <summary>
        /// Compared by reference: assigning a different collection raises Participants, but adding
        /// to or removing from the current collection raises nothing here.
        /// </summary>
        public virtual ICollection<Participant> Participants
        {
            get { return _participants; }
            set
            {
                if (_participants == value) return;
                _participants = value;
                OnPropertyChanged("Participants");
            }
        }

        /// <summary>
        /// NotMapped keeps this computed value out of the database schema; it is rebuilt from the
        /// current names on every read.
        /// </summary>
        [NotMapped]
        public virtual string NiceName
        {
            // Worked example: with FirstMan "A", LastMan "B", FirstWoman "C" and LastWoman "D", a
            // couple gives "A B / C D", IsSingle gives "A B", and IsTeam alone gives "A"; a null
            // part concatenates as empty, so a single with a null LastMan shows "A ".
            get
            {
                if (IsSingle) return FirstMan + " " + LastMan;
                if (IsTeam) return FirstMan;
                return FirstMan + " " + LastMan + " / " + FirstWoman + " " + LastWoman;
            }
        }

        /// <summary>
        /// Raised by OnPropertyChanged with the changed property's name; null while nobody
        /// subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local before the null check means an unsubscribe on another
        /// thread between check and call cannot lead to invoking null; virtual so subclasses can
        /// hook or reroute notifications.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
