/*
 * Holds one couple's names, country and the two member ids. It is either built from a semicolon
 * record through Model.TPSSplitter or left empty for manual filling. MinID packs both ids into one
 * underscore-joined string and unpacks them on assignment, which is how the parsing constructor
 * fills them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TPSModel
{
    public class Couple
    {
        private int _id;
        private string _firstNameHe;
        private string _lastNameHe;
        private string _minman;
        private string _firstNameShe;
        private string _lastNameShe;
        private string _minwoman;
        private string _country;
        private List<Competition> _competitions;
        
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        
        public string FirstNameHe
        {
            get { return _firstNameHe; }
            set { _firstNameHe = value; }
        }

        public string LastNameHe
        {
            get { return _lastNameHe; }
            set { _lastNameHe = value; }
        }

        public string MINMan
        {
            get { return _minman; }
            set { _minman = value; }
        }

        public string FirstNameShe
        {
            get { return _firstNameShe; }
            set { _firstNameShe = value; }
        }

        public string LastNameShe
        {
            get { return _lastNameShe; }
            set { _lastNameShe = value; }
        }

        public string MINWoman
        {
            get { return _minwoman; }
            set { _minwoman = value; }
        }
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }
        public List<Competition> Competitions
        {
            get { return _competitions; }
            set { _competitions = value; }
        }
        /// <summary>
        /// The getter always joins with "_", so MINMan "12" and MINWoman "" give "12_". The setter
        /// splits "12_34" into "12" and "34", and any part after a second underscore is ignored.
        /// Without an underscore, the whole value becomes MINMan and MINWoman is emptied.
        /// </summary>
        public string MinID
        {
            get
            {
                return MINMan + "_" + MINWoman;
            }
            set
            {
                if (value.Contains("_"))
                {
                    var data = value.Split('_');
                    MINMan = data[0];
                    MINWoman = data[1];
                }
                else
                {
                    MINMan = value;
                    MINWoman = "";
                }
            }
        }

        public string WDSFID { get; set; }

        public string NiceName
        {
            get
            {
                return FirstNameHe + " " + LastNameHe + " - " + FirstNameShe + " " + LastNameShe;
            }
        }

        /// <summary>
        /// Field 0 must be an integer or int.Parse throws. Names come from fields 2 to 5 and the
        /// country from field 7; fields 1 and 6 are skipped. The ids come from field 11 only when
        /// the record has at least 12 fields; otherwise MINMan becomes "" through MinID.
        /// </summary>
        public Couple(string data)
        {
            var parts = Model.TPSSplitter(data);

            Id = int.Parse(parts[0]);
            FirstNameHe = parts[2];
            LastNameHe = parts[3];
            FirstNameShe = parts[4];
            LastNameShe = parts[5];
            Country = parts[7];
            MinID = parts.Length > 11 ? parts[11] : "";

            Competitions = new List<Competition>();
        }

        public Couple()
        {
            Competitions = new List<Competition>();
        }

        /// <summary>
        /// Copies the names, country and Id only. MINMan, MINWoman and WDSFID are left null, and
        /// Competitions is a new empty list from the parameterless constructor.
        /// </summary>
        public Couple Clone()
        {
            return new Couple
            {
                FirstNameHe = this.FirstNameHe,
                LastNameHe = this.LastNameHe,
                FirstNameShe = this.FirstNameShe,
                LastNameShe = this.LastNameShe,
                Country = this.Country,
                Id = this.Id
            };
        }
    }
}
