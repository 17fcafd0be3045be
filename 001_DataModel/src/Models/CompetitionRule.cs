using System.Collections.Generic;
using System.Linq;

namespace DataModel.Models
{
    /// <summary>
    /// Competition rule defines rules that govern a competition like
    /// number of marks, positions of marks and restrictions which
    /// officials need to participate in the competition. 
    /// </summary>
    public class CompetitionRule
    {

        /// <summary>
        /// Defaults for a new rule: a single judge, the Marking type for rounds and Skating for the
        /// final, and every optional requirement off. ChairmanRequired is not set here and keeps
        /// the bool default false.
        /// </summary>
        public CompetitionRule()
        {
            RedanceRequired = false;
            SecondFirstRound = false;
            SupervisorRequired = false;
            AssosiateRequired = false;
            CanChangeOrderOfDances = false;
            // At least one judge is required, so a rule never starts with a zero minimum.
            MinimumJudgeNumber = 1;
            MarkingType = MarkingTypes.Marking;
            // The final uses a different marking type from the earlier rounds unless changed.
            FinalType = MarkingTypes.Skating;
        }

        /// <summary>
        /// Database Id, set by the database
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Federation that leads the competition. This can be a
        /// worlddancesport federation (BVT, DTV), a state depending federation,
        /// like the WDSF from Latin America, or an organizer like e.g. Opens
        /// </summary>
        public string Federation { get; set; }

        /// <summary>
        /// The short name of the competition rule.
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// Chairman (president) is needed
        /// </summary>
        public bool ChairmanRequired { get; set; }

        /// <summary>
        /// Supervisor or Referee is needed
        /// </summary>
        public bool SupervisorRequired { get; set; }

        /// <summary>
        /// Scrutineer is needed 
        /// </summary>
        public bool AssosiateRequired { get; set; }

        /// <summary>
        /// In some cometitions the disciplines are changeable by the planner 
        /// </summary>
        public bool CanChangeOrderOfDances { get; set; }

        /// <summary>
        /// What kind of marking will be used in this competition.
        /// e.g. WDSF'es 4x10 Mark Rule is a Mark System, the traditional 
        /// ranking is a Skating-System
        /// </summary>
        public MarkingTypes MarkingType { get; set; }

        /// <summary>
        /// What kind of marking will be used in the final round in this competition.
        /// e.g. WDSF'es 4x10 Mark Rule is a Mark System, the traditional 
        /// ranking is a Skating-System
        /// </summary>
        public MarkingTypes FinalType { get; set; }

        /// <summary>
        /// Some competition rule require a fixed number of marks per dance and section.
        /// If this value is set, the user inteface wont let change this number, if not null, the user 
        /// is free to chose the number of required judges.
        /// </summary>
        public MarkNumberType? DefaultNumberOfMarks { get; set; }

        /// <summary>
        /// Reverse the order in the second part of the competition
        /// e.g. in WRRC'es 10 Dance Modus, there is a second round
        /// of the last 2 dances in reveresed order
        /// </summary>
        public bool RedanceRequired { get; set; }

        /// <summary>
        /// In some national competitions the calculation is as follows:
        /// First Round of all dances except the last two dances, Second 
        /// Round only of the last two dances. 
        /// In the marking system, the last two dances get two result, one 
        /// from the first round and one from the second round
        /// </summary>
        public bool SecondFirstRound { get; set; }

        /// <summary>
        /// How many judges are required
        /// </summary>
        public int MinimumJudgeNumber { get; set; }


        /// <summary>
        /// What kind of round sytem will be used
        /// </summary>
        public virtual RoundType RoundType { get; set; }

        /// <summary>
        /// What kind of competition will use this rule
        /// </summary>
        public virtual ICollection<CompetitionType> CompetitionTypes { get; set; }

    }
}
