/*
 * Entity for one competition that raises PropertyChanged from each property setter, but only when
 * the assigned value differs from the stored one. The setters for AgeGroup, CompetitionType and
 * Section also announce "Title", because Title is built from them when no explicit title is
 * stored. CurrentRound also announces IsCompetitionNotStarted, which is computed from it. Equality
 * compares only Id, and GetJudges filters the officials list by role.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DataModel.Models
{
    /// <summary>
    /// A competition within an event, e.g. S II C St R Solo (Age group S II, Class: C, Start: St (Ten Dance), Round: R (Final))
    /// </summary>
    public class Competition:INotifyPropertyChanged
    {
        
        /// <summary>
        /// The constructor creates the five collections empty so items can be added before the
        /// entity is persisted. Reference properties such as AgeGroup, Class and Section stay null.
        /// </summary>
        public Competition()
        {
            Participants = new List<Participant>();
            Dances = new List<DancesInCompetition>();
            Officials = new List<OfficialInCompetition>();
            Rounds = new List<Round>();
            ClimbUps = new List<ClimbUp>();
        }

        #region FIELDS
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Holds only an explicitly assigned title. The Title getter falls back to a generated
        /// string when this is null or whitespace.
        /// </summary>
        private string title;
        #endregion 
        
        #region PROPERTIES

        private AgeGroup ageGroup;
        public virtual AgeGroup AgeGroup 
        {
            get
            {
                return ageGroup;
            }
            set
            {
                // The early return suppresses both notifications when the same value is
                // reassigned.
                if (ageGroup == value)
                    return;

                ageGroup = value;
                // Title is raised because, with no explicit title, its value depends on
                // AgeGroup.AgeGroupName.
                OnPropertyChanged("Title");
                OnPropertyChanged("AgeGroup");

            }
        }

        /// <summary>
        /// The @ prefix lets the C# keyword serve as an identifier. Unlike AgeGroup, changing the
        /// class does not raise "Title", since Title does not use it.
        /// </summary>
        private Class @class;
        public virtual Class Class 
        {
            get
            {
                return @class;
            }
            set
            {
                if (@class == value)
                    return;

                @class = value;
                OnPropertyChanged("Class");
            }
        }

        private ICollection<ClimbUp> climbUps;
        public virtual ICollection<ClimbUp> ClimbUps 
        {
            get
            {
                return climbUps;
            }
            set
            {
                if (climbUps == value)
                    return;

                climbUps = value;
                OnPropertyChanged("ClimbUps");
            }
        }
        private CompetitionType competitionType;
        public virtual CompetitionType CompetitionType 
        {
            get
            {
                return competitionType;
            }
            set
            {
                if (competitionType == value)
                    return;

                competitionType = value;
                // CompetitionType.TypeString is the first part of the generated Title.
                OnPropertyChanged("Title");
                OnPropertyChanged("CompetitionType");

            }
        }
        /// <summary>
        /// True if competition is not not started.
        /// </summary>
        [NotMapped]
        public bool IsCompetitionNotStarted
        {
            get
            {
                // The value is true until a CurrentRound is assigned. Being NotMapped, it has no
                // column and exists only as a computed value.
                return CurrentRound == null;
            }
        }
        private Round currentRound;
        public virtual Round CurrentRound 
        {
            get
            {
                return currentRound;
            }
            set
            {
                if (currentRound == value)
                    return;

                currentRound = value;
                // IsCompetitionNotStarted has no setter, so bound views only learn of its change
                // through this notification.
                OnPropertyChanged("IsCompetitionNotStarted");
                OnPropertyChanged("CurrentRound");
            }
        }

        private ICollection<DancesInCompetition> dances;
        public virtual ICollection<DancesInCompetition> Dances 
        {
            get
            {
                return dances;
            }
            set
            {
                if (dances == value)
                    return;

                dances = value;
                OnPropertyChanged("Dances");
            }
        }

        private int defaultCouplesPerHeat;
        public int DefaultCouplesPerHeat 
        {
            get
            {
                return defaultCouplesPerHeat;
            }
            set
            {
                if (defaultCouplesPerHeat == value)
                    return;

                defaultCouplesPerHeat = value;
                OnPropertyChanged("DefaultCouplesPerHeat");
            }
        }

        private DateTime? endTime;
        public DateTime? EndTime 
        {
            get
            {
                return endTime;
            }
            set
            {
                // The comparison uses lifted nullable equality. Assigning null over null raises
                // nothing, and null versus any time counts as a change.
                if (endTime == value)
                    return;

                endTime = value;
                OnPropertyChanged("EndTime");
            }
        }

        private Event @event;
        /// <summary>
        /// Event 
        /// </summary>
        public virtual Event Event 
        {
            get
            {
                return @event;
            }
            set
            {
                if (@event == value)
                    return;

                @event = value;
                OnPropertyChanged("Event");
            }
        }

        private string externalId;
        /// <summary>
        /// ExternalID used for the result server
        /// </summary>
        public string ExternalId 
        {
            get
            {
                return externalId;
            }
            set
            {
                if (externalId == value)
                    return;

                externalId = value;
                OnPropertyChanged("ExternalId");
            }
        }

        private MarkingTypes finalType;
        public MarkingTypes FinalType 
        {
            get
            {
                return finalType;
            }
            set
            {
                if (finalType == value)
                    return;

                finalType = value;
                OnPropertyChanged("FinalType");
            }
        }

        private MarkingTypes markingType;
        public MarkingTypes MarkingType
        {
            get
            {
                return markingType;
            }
            set
            {
                if (markingType == value)
                    return;

                markingType = value;
                OnPropertyChanged("MarkingType");
            }
        }

        private int firstRoundType;
        public int FirstRoundType 
        {
            get
            {
                return firstRoundType;
            }
            set
            {
                if (firstRoundType == value)
                    return;

                firstRoundType = value;
                OnPropertyChanged("FirstRoundType");
            }
        }

        private string floor;
        public string Floor 
        {
            get
            {
                return floor;
            }
            set
            {
                if (floor == value)
                    return;

                floor = value;
                OnPropertyChanged("Floor");
            }
        }

        /// <summary>
        /// Equals relies solely on this value, so changing it changes which Competition objects
        /// compare equal.
        /// </summary>
        private int id;
        public int Id 
        {
            get
            {
                return id;
            }
            set
            {
                if (id == value)
                    return;

                id = value;
                OnPropertyChanged("Id");
            }
        }
       
        private ICollection<OfficialInCompetition> officials;
        public virtual ICollection<OfficialInCompetition> Officials 
        {
            get
            {
                return officials;
            }
            set
            {
                if (officials == value)
                    return;

                officials = value;
                OnPropertyChanged("Officials");
            }
        }

        private ICollection<Participant> participants;
        public virtual ICollection<Participant> Participants
        {
            get
            {
                return participants;
            }
            set
            { 
                if (participants == value)
                    return;

                participants = value;
                OnPropertyChanged("Participants");
            }
        }

        private int planedNumberOfRounds;
        public int PlanedNumberOfRounds
        {
            get
            {
                return planedNumberOfRounds;
            }
            set
            {
                if (planedNumberOfRounds == value)
                    return;

                planedNumberOfRounds = value;
                OnPropertyChanged("PlanedNumberOfRounds");
            }
        }

        private string report;
        /// <summary>
        /// MaxLength without a length asks Entity Framework to map the column to the provider's
        /// maximum size.
        /// </summary>
        [MaxLength]
        public string Report
        {
            get
            {
                return report;
            }
            set
            {
                if (report == value)
                    return;

                report = value;
                OnPropertyChanged("Report");
            }
        }

        private ICollection<Round> rounds;
        public virtual ICollection<Round> Rounds 
        {
            get
            {
                return rounds;
            }
            set
            {
                if (rounds == value)
                    return;

                rounds = value;
                OnPropertyChanged("Rounds");
            }
        }

        private Section section;
        public virtual Section Section 
        {
            get
            {
                return section;
            }
            set
            {
                if (section == value)
                    return;

                section = value;
                // Section.SectionName is the last part of the generated Title, so the Title
                // notification is needed here too.
                OnPropertyChanged("Title");
                OnPropertyChanged("Section");
            }
        }

        private int stars;
        public int Stars 
        {
            get
            {
                return stars;
            }
            set
            {
                if (stars == value)
                    return;

                stars = value;
                OnPropertyChanged("Stars");
            }
        }

        private DateTime? startTime;
        public DateTime? StartTime 
        {
            get
            {
                return startTime;
            }
            set
            {
                if (startTime == value)
                    return;

                startTime = value;
                OnPropertyChanged("StartTime");
            }
        }

        private CompetitionState state;
        public CompetitionState State
        {
            get
            {
                return state;
            }
            set
            {
                if (state == value)
                    return;

                state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// 'title' may or may not be defined in the result file, if it isn't
        /// this property generates the title string.
        /// </summary>
        public string Title
        {
            get
            {
                // The explicit title wins unless it is null, empty or whitespace only.
                if (! string.IsNullOrWhiteSpace(this.title))
                {
                    return title;
                }
                else
                {
                    // The parts are joined with single spaces and not trimmed. A type of
                    // "Standard", no age group and section "A" gives "Standard  A", with two
                    // spaces, and with all three null the result is two spaces.
                    string t = (CompetitionType != null ? CompetitionType.TypeString : "");
                    t += " " + (AgeGroup != null ? AgeGroup.AgeGroupName : "");
                    t += " " + (Section != null ? Section.SectionName : "");
                    return t;
                }
            }
            set
            {
                // The comparison uses the stored title, not the generated one. Assigning null or
                // whitespace makes the getter return the generated title again.
                if (title == value)
                    return;

                title = value;
                OnPropertyChanged("Title");
            }
        }

        private string wgFolderCode;
        public string WGFolderCode
        {
            get { return wgFolderCode; }
            set
            {
                if (wgFolderCode == value)
                    return;

                wgFolderCode = value;
                OnPropertyChanged("WGFolderCode");
            }
        }
        #endregion

        #region METHODS
        
        /// <summary>
        /// Compares two Competition objects, they are identical, if their Ids are identical
        /// for comparing a chached competition with a persistant ocmpetition, the Ids
        /// have to be compared!
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The is check covers both null and other types, so either case returns false.
            if (! (obj is Competition) )
            {
                return false;
            }
            else
            {
                Competition otherCompetition = obj as Competition;
                // Only Id is compared, so two unsaved competitions that both still have Id 0 count
                // as equal.
                return otherCompetition.Id == this.Id;
            }
        }


        /// <summary>
        /// Get all officials that hold the role of a judge.
        /// </summary>
        /// <returns></returns>
        public List<Official> GetJudges()
        {
            // Officials whose Role.Id is 1, the judge role per the summary, are kept. ToList
            // returns a new list, so changing it leaves Officials unchanged.
            return (from o in Officials
                    where o.Role.Id == 1
                    select o.Official).ToList();
        }


        /// <summary>
        /// Performs the same null check and raise as OnPropertyChanged. The property setters call
        /// OnPropertyChanged, not this method.
        /// </summary>
        private void RaiseEvent(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));

            }
        }

        /// <summary>
        /// When nothing is subscribed, PropertyChanged is null and the call does nothing. The
        /// method is virtual, so a derived type can change how notifications are raised.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
