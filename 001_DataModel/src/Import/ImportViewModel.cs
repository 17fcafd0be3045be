using DataModel.Models;
using DataModel.Import;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using General.Interfaces;


namespace DataModel.Import
{
    // defines the status
    // 0: update, 1: unknown competition, 2: insert couple
    // 4: min missing, 8: couple not couple, 16: parse error participant, 32: parse error line
    public class ImportViewModel
    {
        public Couple Couple { get; set; }
        public Competition Competition { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// Bit flags are summed, so 1 + 2 + 16 = 19 means unknown competition, new couple and
        /// unreadable number.
        /// </summary>
        public int State { get;  set; }
        public bool RegisterCouple { get; set; }

    }
}
