/*
 * Represents an official who can hold several roles and take part in several competitions. Each
 * setter returns early when the value is unchanged; otherwise it stores the value and raises
 * PropertyChanged through ModelBaseClass. Computed display properties such as NiceName,
 * RolesAsString and ApiStatusText are not mapped to the database, and they stay current for
 * binding because the setters of their source properties also raise change events for them. The
 * two collections are created empty in the constructor and are excluded from serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DataModel.Models
{
    [Serializable()]
    public class Official : ModelBaseClass
    {
        /// <summary>
        /// Excluded from serialization; deserialization does not run the constructor, so a
        /// deserialized Official holds null in both collection fields.
        /// </summary>
        [NonSerialized()]
        private ICollection<OfficialInCompetition> officialCompetition;

        [NonSerialized()]
        private ICollection<Role> roles;

        private int _id;
        private string _sign;
        private string _firstname;
        private string _lastname;
        private string _country;
        private string _region;
        private string _pinCode;
        private int? _min;
        private string _deviceName;
        private string _externalId;
        private ApiStatus _wdsfApiStatus;
        private string _gender;

        /// <summary>
        /// Starts with empty lists so that a new instance never exposes null collections; no
        /// handlers are attached yet, so the notifications raised by the setters here reach nobody.
        /// </summary>
        public Official()
        {
            OfficialCompetition = new List<OfficialInCompetition>();
            Roles = new List<Role>();
        }

        public int Id
        {
            get { return _id; }
            set { if (_id == value) return; _id = value; RaisePropertyChanged("Id"); }
        }

        public string Sign
        {
            get { return _sign; }
            set { if (_sign != value) { _sign = value; RaisePropertyChanged("Sign"); } }
        }

        /// <summary>
        /// NiceName is derived from Firstname and Lastname, so its change is announced as well.
        /// </summary>
        public string Firstname { get { return _firstname; }
            set { if (_firstname == value) return;
                _firstname = value;
                RaisePropertyChanged("NiceName");
                RaisePropertyChanged("Firstname");
            }
        }

        public string Lastname { get { return _lastname; }
            set { if (_lastname == value) return;
            _lastname = value;
                RaisePropertyChanged("NiceName");
                RaisePropertyChanged("Lastname");
            }
        }

        public string Country { get { return _country; }
            set { if (_country == value) return;
                _country = value;
                RaisePropertyChanged("Country");
            }
        }

        public string Region { get { return _region; }
            set { if (_region == value) return;
                _region = value;
                RaisePropertyChanged("Region");
            }
        }

        public string PinCode { get { return _pinCode; } set { if (_pinCode == value) return; _pinCode = value; RaisePropertyChanged("PinCode"); } }

        /// <summary>
        /// Comparison on int? treats null equal to null and null unequal to any number.
        /// </summary>
        public int? MIN { get { return _min; } set { if (_min == value) return;
            _min = value;
            RaisePropertyChanged("MIN");
        } }

        /// <summary>
        /// DeviceName is kept in memory only and is not stored in the database.
        /// </summary>
        [NotMapped]
        public string DeviceName { get { return _deviceName; } set { if (_deviceName == value) return; _deviceName = value; RaisePropertyChanged("DeviceName"); } }

        /// <summary>
        /// MaxLength sets the column length and the limit Entity Framework validation checks for
        /// ExternalId; Gender below is limited to 10.
        /// </summary>
        [MaxLength(50)]
        public string ExternalId { get { return _externalId; } set { if (_externalId == value) return; _externalId = value; RaisePropertyChanged("ExternalId"); } }

        /// <summary>
        /// ApiStatusText is derived from this status, so it is announced as well.
        /// </summary>
        public ApiStatus WdsfApiStatus { get { return _wdsfApiStatus; }
            set { if (_wdsfApiStatus == value) return;
                    _wdsfApiStatus = value;
                    RaisePropertyChanged("ApiStatusText");
                    RaisePropertyChanged("WdsfApiStatus");
                }
        }

        [MaxLength(10)]
        public string Gender { get { return _gender; } set { if (_gender == value) return; _gender = value; RaisePropertyChanged("Gender"); } }

        /// <summary>
        /// A null part formats as an empty string, so Firstname null and Lastname "B" gives " B"
        /// with a leading space.
        /// </summary>
        [NotMapped]
        public string NiceName { get { return string.Format("{0} {1}", Firstname, Lastname); } }

        /// <summary>
        /// When the collection is replaced, the change is raised twice under the same name: once by
        /// string and once through the lambda. Adding or removing items raises nothing.
        /// </summary>
        public virtual ICollection<OfficialInCompetition> OfficialCompetition { get { return officialCompetition; }
            set { if (officialCompetition == value) return;
                officialCompetition = value;
                RaisePropertyChanged("OfficialCompetition");
                RaisePropertyChanged(() => OfficialCompetition);
            } }

        /// <summary>
        /// Replacing the list announces RolesAsString, then Roles twice; changes made to the list's
        /// contents raise nothing.
        /// </summary>
        public virtual ICollection<Role> Roles { get { return roles; } set {
            if (roles == value) return;
            roles = value;
            RaisePropertyChanged("RolesAsString");
            RaisePropertyChanged("Roles");
            RaisePropertyChanged(() => Roles);
        } }

        [NotMapped]
        public string RolesAsString { get {
            // Each role adds ", " and its RoleShort. For roles "A" and "B" this builds ", A, B",
            // which the trim below turns into "A, B". With no roles the result is "".
            var allRoles = Roles.Aggregate("", (current, role) => current + ", " + role.RoleShort);
            if (allRoles.StartsWith(", "))
            {
                allRoles = allRoles.Substring(2);
            }
            return allRoles; } }

        [NotMapped]
        public string ApiStatusText
        {
            get
            {
                // Any enum value not listed here falls through to "Unknown Status", which differs
                // from the "Unknown" text shown for ApiStatus.Unknown.
                switch (WdsfApiStatus)
                {
                    case ApiStatus.CoupleNotFound:
                        return "Not Found";
                    case ApiStatus.OK:
                        return "OK";
                    case ApiStatus.Registered:
                        return "Registered";
                    case ApiStatus.Unknown:
                        return "Unknown";
                }
                return "Unknown Status";
            }
        }
    }
}
