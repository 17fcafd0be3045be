namespace DataModel.Models
{
    public enum CoupleState
    {
        Dancing,
        Missing,
        Excused,
        DroppedOut,
        Disqualified,
        Final
    }

    /// <summary>
    /// The result of looking a couple up at the WDSF results service.
    /// </summary>
    public enum ApiStatus
    {
        Unknown,
        OK,
        Registered,
        CoupleNotFound,
        ManNotFound,
        WomanNotFound,
        NotACouple
    }

    public enum MarkNumberType
    {
        Undefined,
        Fixed,
        Range
    }

    public enum CompetitionState
    {
        Planned,
        Running,
        Finished
    }

    public enum MarkingTypes
    {
        Marking,
        Skating,
        MarkForCouple,
        Dance_PCMC,
        Final_TQMMCPPS
    }

    /// <summary>
    /// Ids of the round types in the initial content.
    /// </summary>
    public enum RoundTypes
    {
        Single = 1,
        Redance = 2,
        F2 = 3,
        Final = 4,
        Add = 5
    }

    /// <summary>
    /// Values of Participant.Star.
    /// </summary>
    public enum StarStates
    {
        NoStar = 0,
        CoupleWithOneStar = 1,
        CoupleWithTwoStars = 2
    }
}
