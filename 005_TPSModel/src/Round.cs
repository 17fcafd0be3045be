using System;
using System.Collections.Generic;
using TPSModel.Enumerations;

namespace TPSModel
{
    /// <summary>
    /// One round of a competition with its heats per dance and the couples that danced in it.
    /// </summary>
    public class Round
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public RoundType Type { get; set; }
        public Competition Competition { get; set; }
        public string WDSF_Name { get; set; }
        public List<Competitor> Qualified { get; set; }
        public Dictionary<string, List<List<Competitor>>> Couples { get; set; }
        public List<string> Dances { get; set; }
    }
}
