/*
 * Holds the Entity Framework entity classes for participants in a competition, their per-round
 * qualification results, official roles and rounds. Participant and Round raise PropertyChanged
 * from each setter only when the new value differs from the stored one. A setter also raises
 * notifications for the NotMapped display properties built from that field, such as Place,
 * StateString, Name or WdsfName, so bound views refresh those text values too. Constructors start
 * the collection properties as empty lists, so new objects can take items before any loading
 * happens. Round labels are worked out from the round number, its RoundType and whether the
 * competition has a redance or F2 round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.ComponentModel;
using System.Threading;
using DataModel.Localization;
using System.Linq.Expressions;

namespace DataModel.Models
{
    /// <summary>
    /// A couple's entry in one competition: its start number, state, placing range, star and winner
    /// flags, ranking points and WDSF API lookup status, plus links to its markings and
    /// qualification results.
    /// </summary>
    public class Participant : INotifyPropertyChanged
	{
		private int _Id;
		public int Id
		{
			get { return _Id; }
			set
			{
				if (_Id != value)
				{
					_Id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		private CoupleState _State;
		public CoupleState State
		{
			get { return _State; }
			set
			{
				if (_State != value)
				{
					_State = value;
					// Place falls back to StateString when no place is set, so a state change has
					// to refresh both texts as well as State.
					OnPropertyChanged("StateString");
					OnPropertyChanged("Place");
					OnPropertyChanged("State");
				}
			}
		}
				
		private int _Number;
		public int Number
		{
			get { return _Number; }
			set
			{
				if (_Number != value)
				{
					_Number = value;
                    // NiceNameWithNumber puts Number in front of the couple name, so changing
                    // either Number or Couple refreshes it.
                    OnPropertyChanged("NiceNameWithNumber");
					OnPropertyChanged("Number");
				}
			}
		}
				
		private int? _PlaceFrom;
		public int? PlaceFrom
		{
			get { return _PlaceFrom; }
			set
			{
				if (_PlaceFrom != value)
				{
					_PlaceFrom = value;
					// Place is built from PlaceFrom and PlaceTo, so changing either bound raises a
					// Place notification.
					OnPropertyChanged("Place");
					OnPropertyChanged("PlaceFrom");
				}
			}
		}
				
		private int? _PlaceTo;
		public int? PlaceTo
		{
			get { return _PlaceTo; }
			set
			{
				if (_PlaceTo != value)
				{
					_PlaceTo = value;
					OnPropertyChanged("Place");
					OnPropertyChanged("PlaceTo");
				}
			}
		}
				
		private int _Star;
		public int Star
		{
			get { return _Star; }
			set
			{
				if (_Star != value)
				{
					_Star = value;
					// StarString reads both Star and IsWinnerCouple, so both setters refresh it.
					OnPropertyChanged("StarString");
					OnPropertyChanged("Star");
				}
			}
		}
				
		private double _Points;
		public double Points
		{
			get { return _Points; }
			set
			{
				if (_Points != value)
				{
					_Points = value;
					OnPropertyChanged("Points");
				}
			}
		}
				
		private bool _IsWinnerCouple = false;
		public bool IsWinnerCouple
		{
			get { return _IsWinnerCouple; }
			set
			{
				if (_IsWinnerCouple != value)
				{
					_IsWinnerCouple = value;
					OnPropertyChanged("StarString");
					OnPropertyChanged("IsWinnerCouple");
				}
			}
		}
				
		private int? _RankingPoints = null;
		public int? RankingPoints
		{
			get { return _RankingPoints; }
			set
			{
				if (_RankingPoints != value)
				{
					_RankingPoints = value;
					OnPropertyChanged("RankingPoints");
				}
			}
		}
				
		private string _ExternalId;
		public string ExternalId
		{
			get { return _ExternalId; }
			set
			{
				if (_ExternalId != value)
				{
					_ExternalId = value;
					OnPropertyChanged("ExternalId");
				}
			}
		}
				
		private ApiStatus _WdsfApiStatus;
		public ApiStatus WdsfApiStatus
		{
			get { return _WdsfApiStatus; }
			set
			{
				if (_WdsfApiStatus != value)
				{
					_WdsfApiStatus = value;
					// ApiStatusString maps this enum to a label, so it is refreshed along with the
					// status.
					OnPropertyChanged("ApiStatusString");
					OnPropertyChanged("WdsfApiStatus");
				}
			}
		}
		
		private Competition _Competition;
		public virtual Competition Competition
		{
			get { return _Competition; }
			set
			{
				if (_Competition != value)
				{
					_Competition = value;
					OnPropertyChanged("Competition");
				}
			}
		}
				
		private Couple _Couple;
		public virtual Couple Couple
		{
			get { return _Couple; }
			set
			{
				if (_Couple != value)
				{
					_Couple = value;
					OnPropertyChanged("NiceNameWithNumber");
					OnPropertyChanged("Couple");
				}
			}
		}
				
		private AgeGroup _AgeGroup;
		public virtual AgeGroup AgeGroup
		{
			get { return _AgeGroup; }
			set
			{
				if (_AgeGroup != value)
				{
					_AgeGroup = value;
					OnPropertyChanged("AgeGroup");
				}
			}
		}

		private Class _Class;
		public virtual Class Class
		{
			get { return _Class; }
			set
			{
				if (_Class != value)
				{
					_Class = value;
					OnPropertyChanged("Class");
				}
			}
		}
				
		private ICollection<Marking> _Markings;
		public virtual ICollection<Marking> Markings
		{
			get { return _Markings; }
			set
			{
				if (_Markings != value)
				{
					_Markings = value;
					OnPropertyChanged("Markings");
				}
			}
		}
				
		private Round _QualifiedRound;
		public virtual Round QualifiedRound
		{
			get { return _QualifiedRound; }
			set
			{
				if (_QualifiedRound != value)
				{
					_QualifiedRound = value;
					OnPropertyChanged("QualifiedRound");
				}
			}
		}
				
		private ICollection<Qualified> _Qualifieds;
		public virtual ICollection<Qualified> Qualifieds
		{
			get { return _Qualifieds; }
			set
			{
				if (_Qualifieds != value)
				{
					_Qualifieds = value;
					OnPropertyChanged("Qualifieds");
				}
			}
		}

		#region NotMapped
		/// <summary>
		/// Only a PlaceFrom above zero counts as placed. For example, PlaceFrom 3 and PlaceTo 3
		/// give "3.", and PlaceFrom 3 and PlaceTo 5 give "3.-5.". A null or zero PlaceFrom shows
		/// the localized state text instead, such as the "dancing" text.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string Place
		{
			get
			{
				if ((this.PlaceFrom ?? 0) > 0)
				{
					if (this.PlaceFrom == this.PlaceTo)
						return this.PlaceFrom + ".";
					else
						return string.Format("{0}.-{1}.", this.PlaceFrom, this.PlaceTo);
				}
				else
					return StateString;
			}
		}

		/// <summary>
		/// Each CoupleState value resolves to localized text through LocalizationService, and any
		/// value not listed resolves to the unknown-state text.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string StateString
		{
			get
			{
				switch (State)
				{
					case CoupleState.Dancing:
						return LocalizationService.Resolve(() => DataModel.Localization.Text.Dancing);
					case CoupleState.Missing:
						return LocalizationService.Resolve(() => DataModel.Localization.Text.Missing);
					case CoupleState.Excused:
						return LocalizationService.Resolve(() => DataModel.Localization.Text.Excused);
					case CoupleState.DroppedOut:
						// A dropped-out couple is shown with the "Placed" text, because it has
						// left the competition with a final place.
						return LocalizationService.Resolve(() => DataModel.Localization.Text.Placed);
                    case CoupleState.Disqualified:
                        return LocalizationService.Resolve(() => DataModel.Localization.Text.Disqualified);
					default:						
						return LocalizationService.Resolve(() => DataModel.Localization.Text.UnknowState);
				}
			}
		}

		/// <summary>
		/// Star is compared with the integer values of StarStates: one star gives "*" and two give
		/// "**". Any other value shows the winner-couple text only when IsWinnerCouple is set, and
		/// otherwise an empty string.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string StarString
		{
			get
			{
				switch (this.Star)
				{
					case (int)StarStates.CoupleWithOneStar:
						return "*";
					case (int)StarStates.CoupleWithTwoStars:
						return "**";
					default:
						if (this.IsWinnerCouple)
                            return LocalizationService.Resolve(() => DataModel.Localization.Text.WinnerCouple);
						else
							return "";
				}
			}
		}
		/// <summary>
		/// Unlike StateString, these labels are fixed English strings and are not passed through
		/// LocalizationService.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string ApiStatusString
		{
			get
			{
				switch (this.WdsfApiStatus)
				{
					case ApiStatus.CoupleNotFound:
						return "Not Found";

					case ApiStatus.OK:
						return "OK";

					case ApiStatus.ManNotFound:
						return "Man not found";

					case ApiStatus.WomanNotFound:
						return "Woman not found";

					case ApiStatus.NotACouple:
						return "Not a couple";

					case ApiStatus.Registered:
						return "Registered";

					case ApiStatus.Unknown:
						return "Unknown";

					default:
						return "Unknown Status";

				}
			}
		}

		/// <summary>
		/// With Number 12 this gives "12 - " followed by Couple.NiceName. It needs Couple to be
		/// set, or the getter throws a NullReferenceException.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string NiceNameWithNumber
		{
			get
			{
				return string.Format("{0} - {1}", this.Number, this.Couple.NiceName);
			}
		}

		/// <summary>
		/// Because this property is NotMapped, the error text from the last API lookup is kept only
		/// in memory and is not stored with the participant.
		/// </summary>
		private string _ApiErrorMessage;
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string ApiErrorMessage
		{
			get { return _ApiErrorMessage; }
			set
			{
				if (_ApiErrorMessage != value)
				{
					_ApiErrorMessage = value;
					OnPropertyChanged("ApiErrorMessage");
				}
			}
		}
		#endregion
		#region Changed Eventhandling

		// Events
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the event only when a handler is attached. It is virtual, so derived types can
		/// change how notifications go out.
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion Changed EventHandling

		#region Constructor
		/// <summary>
		/// Markings and Qualifieds start as empty lists, so callers can add to them without a null
		/// check.
		/// </summary>
		public Participant()
		{
			this.Markings = new List<Marking>();
			this.Qualifieds = new List<Qualified>();
		}
		#endregion

    }

    /// <summary>
    /// One participant's result in one round: mark sum, points, place range and whether the
    /// participant goes on to the next round.
    /// </summary>
    public class Qualified
    {
		public int Id { get; set; }
		public int Sum { get; set; }
		public double Points { get; set; }
		public int? PlaceFrom { get; set; }
		public int? PlaceTo { get; set; }
		public bool QualifiedNextRound { get; set; }
	
		public virtual Participant Participant { get; set; }
		public virtual Round Round { get; set; }
		#region NotMapped
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string Place
		{
			get
			{				
					// There is no fallback here, unlike Participant.Place. If both bounds are null
					// they compare equal and the result is "."; a range uses spaces, for example
					// "3. - 5.".
					if (this.PlaceFrom == this.PlaceTo)
						return this.PlaceFrom + ".";
					else
						return string.Format("{0}. - {1}.", this.PlaceFrom, this.PlaceTo);
		   }
		}
		#endregion
	}

    /// <summary>
    /// An official's role with a long and a short label, and the officials who hold it.
    /// </summary>
    public class Role
    {
		public int Id { get; set; }
		public string RoleLong { get; set; }
		public string RoleShort { get; set; }
	
		public virtual ICollection<Official> Officials { get; set; }

		#region Constructor
		public Role()
		{
			// Officials starts as an empty list so officials can be added right away.
			this.Officials = new List<Official>();
		}
   		#endregion
	}

    /// <summary>
    /// One round of a competition: its number, type, marking settings, heat size, point range
    /// settings and state, plus its dances, markings, qualification results and drawings. Name and
    /// WdsfName are display labels built from these values.
    /// </summary>
    public class Round : INotifyPropertyChanged
    {
		private int _Id;
		public int Id
		{
			get { return _Id; }
			set
			{
				if (_Id != value)
				{
					_Id = value;
					OnPropertyChanged("Id");
				}
			}
		}
				
		/// <summary>
		/// Holds an explicit round name. When it is null or empty, the Name getter builds a label
		/// instead, and because Name is NotMapped this value is not stored with the round.
		/// </summary>
		private string name;

		private MarkNumberType _MarksNumberType;
		public MarkNumberType MarksNumberType
		{
			get { return _MarksNumberType; }
			set
			{
				if (_MarksNumberType != value)
				{
					_MarksNumberType = value;
					OnPropertyChanged("MarksNumberType");
				}
			}
		}
				
		private int _Number;
		public int Number
		{
			get
			{
				return _Number;
			}
			set
			{
				if (_Number != value)
				{
					_Number = value;
					// Name and WdsfName both count from Number, so a new number refreshes both
					// labels.
					OnPropertyChanged("Name");
					OnPropertyChanged("WdsfName");
					OnPropertyChanged("Number");
				}
			}
		}
				
		private int? _MarksFrom;
		public int? MarksFrom
		{
			get { return _MarksFrom; }
			set
			{
				if (_MarksFrom != value)
				{
					_MarksFrom = value;
					OnPropertyChanged("MarksFrom");
				}
			}
		}
				
		private int? _MarksTo;
		public int? MarksTo
		{
			get { return _MarksTo; }
			set
			{
				if (_MarksTo != value)
				{
					_MarksTo = value;
					OnPropertyChanged("MarksTo");
				}
			}
		}
				
		private int? _DrawingType;
		public int? DrawingType
		{
			get { return _DrawingType; }
			set
			{
				if (_DrawingType != value)
				{
					_DrawingType = value;
					OnPropertyChanged("DrawingType");
				}
			}
		}
				
		private int? _CouplesPerHeat;
		public int? CouplesPerHeat
		{
			get { return _CouplesPerHeat; }
			set
			{
				if (_CouplesPerHeat != value)
				{
					_CouplesPerHeat = value;
					OnPropertyChanged("CouplesPerHeat");
				}
			}
		}
				
		private CompetitionState _State;
		public CompetitionState State
		{
			get { return _State; }
			set
			{
				if (_State != value)
				{
					_State = value;
					OnPropertyChanged("State");
				}
			}
		}
				
		private MarkingTypes _MarksInputType;
		public MarkingTypes MarksInputType
		{
			get { return _MarksInputType; }
			set
			{
				if (_MarksInputType != value)
				{
					_MarksInputType = value;
					OnPropertyChanged("MarksInputType");
				}
			}
		}
				
		private bool _IsRedanceRound;
		public bool IsRedanceRound
		{
			get { return _IsRedanceRound; }
			set
			{
				if (_IsRedanceRound != value)
				{
					_IsRedanceRound = value;
					// WdsfName returns "R" for a redance round, so this flag refreshes it.
					OnPropertyChanged("WdsfName");
					OnPropertyChanged("IsRedanceRound");
				}
			}
		}
		private int _PlaceOffset = 0;
		public int PlaceOffset
		{
			get { return _PlaceOffset; }
			set
			{
				if (_PlaceOffset != value)
				{
					_PlaceOffset = value;
					OnPropertyChanged("PlaceOffset");
				}
			}
		}
		/// <summary>
		/// These three values start at 0.5, 10 and 0.5 until they are set.
		/// </summary>
		private double _MinimumPointsJs2 = 0.5;
		public double MinimumPointsJs2
		{
			get { return _MinimumPointsJs2; }
			set
			{
				if (_MinimumPointsJs2 != value)
				{
					_MinimumPointsJs2 = value;
					OnPropertyChanged("MinimumPointsJs2");
				}
			}
		}
		private double _MaximumPointsJs2 = 10;
		public double MaximumPointsJs2
		{
			get { return _MaximumPointsJs2; }
			set
			{
				if (_MaximumPointsJs2 != value)
				{
					_MaximumPointsJs2 = value;
					OnPropertyChanged("MaximumPointsJs2");
				}
			}
		}
		private double _Intervall = 0.5;
		public double Intervall
		{
			get { return _Intervall; }
			set
			{
				if (_Intervall != value)
				{
					_Intervall = value;
					OnPropertyChanged("Intervall");
				}
			}
		}

		private Competition _Competition;
		public virtual Competition Competition
		{
			get { return _Competition; }
			set
			{
				if (_Competition != value)
				{
					_Competition = value;
					// Name and WdsfName scan Competition.Rounds for redance and F2 rounds, so a
					// new competition can change both labels.
					OnPropertyChanged("Name");
					OnPropertyChanged("WdsfName");
					OnPropertyChanged("Competition");
				}
			}
		}
				
		private ICollection<DanceInRound> _DancesInRound;
		public virtual ICollection<DanceInRound> DancesInRound
		{
			get { return _DancesInRound; }
			set
			{
				if (_DancesInRound != value)
				{
					_DancesInRound = value;
					OnPropertyChanged("DancesInRound");
				}
			}
		}
				
		private ICollection<Marking> _Markings;
		public virtual ICollection<Marking> Markings
		{
			get { return _Markings; }
			set
			{
				if (_Markings != value)
				{
					_Markings = value;
					OnPropertyChanged("Markings");
				}
			}
		}
				
		private ICollection<Qualified> _Qualifieds;
		public virtual ICollection<Qualified> Qualifieds
		{
			get { return _Qualifieds; }
			set
			{
				if (_Qualifieds != value)
				{
					_Qualifieds = value;
					OnPropertyChanged("Qualifieds");
				}
			}
		}
				
		private ICollection<Drawing> _Drawings;
		public virtual ICollection<Drawing> Drawings
		{
			get { return _Drawings; }
			set
			{
				if (_Drawings != value)
				{
					_Drawings = value;
					OnPropertyChanged("Drawings");
				}
			}
		}
				
		private RoundType _RoundType;
		public virtual RoundType RoundType
		{
			get { return _RoundType; }
			set
			{
				if (_RoundType != value)
				{
					_RoundType = value;
					// Both labels branch on the round type, so a new type refreshes them.
					OnPropertyChanged("Name");
					OnPropertyChanged("WdsfName");
					OnPropertyChanged("RoundType");
				}
			}
		}

		#region Wrappers
		/// <summary>
		/// An explicitly set name always wins. Otherwise the label is built in German when the
		/// current thread culture's language is "de", and in English for any other language.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string Name
		{
			get
			{
				if (!String.IsNullOrEmpty(this.name))
				{
					return this.name;
				}
				else
				{
					if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "de")
					{
						if (this.Number == 1)
						{
							// First Round
							if (this.RoundType.Id == (int)RoundTypes.Final)
							{
								return "Finale";
							}
							else
							{
								return "1. Vorrunde";
							}
						}
						else
						{
							// other round
							bool isRedanceRoundAvailable = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.Redance);
							bool isF2RoundAvailable = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.F2);

							// German round 2 checks in order: redance gives "Redance", then F2
							// gives "2. Vorrunde", then final gives "Finale", and anything else
							// gives "1. Zwischenrunde". For later rounds, Number 4 gives "2.
							// Zwischenrunde" when a redance or F2 round exists (minus 2), and "3.
							// Zwischenrunde" when neither does (minus 1).
							if (this.Number == 2)
							{
								// Second Round
								if (isRedanceRoundAvailable)
								{
									// Redance 2.
									return "Redance";
								}
								else if (isF2RoundAvailable)
								{
									// 2. Vorrunde
									return "2. Vorrunde";
								}
								else if (this.RoundType.Id == (int)RoundTypes.Final)
								{
									// Finale
									return "Finale";
								}
								else
									return "1. Zwischenrunde";
							}
							else
							{
								// all other
								if (this.RoundType.Id == (int)RoundTypes.Final)
								{
									// Finale
									return "Finale";
								}
								else if (isRedanceRoundAvailable || isF2RoundAvailable)
								{
									//-2
									return string.Format("{0}. Zwischenrunde", (this.Number - 2));
								}
								else
								{
									//-1
									return string.Format("{0}. Zwischenrunde", (this.Number - 1));
								}
							}
						}
					}
					else
					{
						// The English labels count differently from the German ones: round 1 is
						// "1. Round" rather than a first preliminary round, so later numbers are
						// shifted by one less.
						if (this.Number == 1)
						{
							// First Round
							if (this.RoundType.Id == (int)RoundTypes.Final)
							{
								return "Final";
							}
							else
							{
								return "1. Round";
							}
						}
						else
						{
							// other round
							bool isRedanceRoundAvailable = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.Redance);
							bool isF2RoundAvailable = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.F2);

							// Unlike the German branch, round 2 here has no Final case: it gives
							// "Redance", "2. Firstround" or "2. Round".
							if (this.Number == 2)
							{
								// Second Round
								if (isRedanceRoundAvailable)
								{
									// Redance 2.
									return "Redance";
								}
								else if (isF2RoundAvailable)
								{
									// 2. Firstround
									return "2. Firstround";
								}
								else
									return "2. Round";
							}
							else
							{
								// all other
								if (this.RoundType.Id == (int)RoundTypes.Final)
								{
									// Final
									return "Final";
								}
								else if (isRedanceRoundAvailable || isF2RoundAvailable)
								{
									// For example, Number 4 gives "3. Round" when a redance or F2
									// round exists, and "4. Round" when neither does.
									return string.Format("{0}. Round", (this.Number - 1));
								}
								else
								{
									return string.Format("{0}. Round", (this.Number));
								}
							}
						}

					}

				}
			}
			// Setting null or an empty string brings back the computed label, because the getter
			// only uses non-empty names.
			set
			{
				if (name != value)
				{
					name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// The short round code: "R" for a redance round and "F" when RoundType.IsFinal. Otherwise
		/// it is the round number, moved down by one after round 1 when the competition has a
		/// redance round. For example, Number 3 gives "2" with a redance round and "3" without one.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Schema.NotMapped]
		public string WdsfName
		{
			get
			{
				if (this.IsRedanceRound)
				{
					return "R";
				}
				else if (this.RoundType.IsFinal)
				{
					return "F";
				}
				else
				{
					// Redance any?
					bool isRedanceRoundAvailable = this.Competition.Rounds.Any(r => r.RoundType != null && r.RoundType.Id == (int)RoundTypes.Redance);

					// Round 1 always keeps its own number, because the redance shift only applies
					// to later rounds.
					if (this.Number > 1 && isRedanceRoundAvailable)
					{
						return string.Format("{0}", (this.Number - 1));
					}
					else
						return string.Format("{0}", (this.Number));

				}
			}
		}

		#endregion
		#region Changed Eventhandling
		// Events
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the event only when a handler is attached. It is virtual, so derived types can
		/// change how notifications go out.
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion Changed Eventhandling

		#region Constructor
		/// <summary>
		/// DancesInRound, Markings and Qualifieds start as empty lists so callers can add to them
		/// without a null check.
		/// </summary>
		public Round()
		{
			this.DancesInRound = new List<DanceInRound>();
			this.Markings = new List<Marking>();
			this.Qualifieds = new List<Qualified>();
		}
		#endregion
	}
}
