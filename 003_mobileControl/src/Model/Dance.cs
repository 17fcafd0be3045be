/*
 * Describes one dance by code, name and SortOrder; Couple and Competition match dances by Code,
 * and SaveResults orders them by SortOrder.
 */
namespace mobileControl.Model
{
    public class Dance
    {
        private string code;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        private int sortOrder;

        public int SortOrder
        {
          get { return sortOrder; }
          set { sortOrder = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

    }
}
