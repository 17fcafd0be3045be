/*
 * A Couple subtype that adds team name, captain, trainer and theme, each setter skipping ordinally
 * equal values and raising change notifications. NiceName is overridden to combine name, theme and
 * trainer.
 */
namespace DataModel.Models
{
    public class Team : Couple
    {
        private string teamName;
        private string teamCaptn;
        private string trainer;
        private string theme;

        public string TeamName
        {
            get
            {
                return teamName;
            }

            set
            {
                if (string.Equals(teamName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                teamName = value;
                // NiceName is derived from TeamName, so it is announced as changed too. Theme and
                // Trainer do the same, but TeamCaptn does not appear in NiceName and raises only
                // its own name.
                OnPropertyChanged("NiceName");
                OnPropertyChanged("TeamName");
            }
        }

        public string TeamCaptn
        {
            get
            {
                return teamCaptn;
            }

            set
            {
                if (string.Equals(teamCaptn, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                teamCaptn = value;
                OnPropertyChanged("TeamCaptn");
            }
        }

        public string Trainer
        {
            get
            {
                return trainer;
            }

            set
            {
                if (string.Equals(trainer, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                trainer = value;
                OnPropertyChanged("NiceName");
                OnPropertyChanged("Trainer");
            }
        }

        public string Theme
        {
            get
            {
                return theme;
            }

            set
            {
                if (string.Equals(theme, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                theme = value;
                OnPropertyChanged("NiceName");
                OnPropertyChanged("Theme");
            }
        }

        public override string NiceName
        {
            get
            {
                // For example, TeamName "Blue", Theme "Jazz" and a null Trainer give "Blue (Jazz,
                // )", because string.Format writes null as empty text.
                return string.Format("{0} ({1}, {2})", TeamName, Theme, Trainer);
            }
        }
    }
}
