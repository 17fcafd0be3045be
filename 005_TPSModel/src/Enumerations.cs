namespace TPSModel.Enumerations
{
    /// <summary>
    /// A couple's state in a competition, as field 6 of the start list gives it: "-", "E" or "F".
    /// </summary>
    public enum CoupleState
    {
        Dancing,
        Excused,
        Missing
    }

    public enum RoundType
    {
        Qualification,
        Redance,
        Final
    }
}
