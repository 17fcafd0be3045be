/*
 * Pairs a star count with a display string; setting one property never changes or checks the
 * other.
 */
namespace DataModel
{
    public class ItemValueStarNumber
    {
        private int number;
        private string display;
        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
            }
        }
        public string Display
        {
            get
            {
                return this.display;
            }
            set
            {
                this.display = value;
            }
        }
        /// <summary>
        /// Leaves Number at 0 and Display null until a caller sets them.
        /// </summary>
        public ItemValueStarNumber()
        {
        }
    }
}
