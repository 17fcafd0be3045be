namespace mobileControl.Model
{
    /// <summary>
    /// The states a device reports with STATE, by number.
    /// </summary>
    public enum DeviceStates
    {
        StartNoData = 0,
        StartOldData = 1,
        StartDataLoaded = 2,
        StartRelease = 3,
        LanguageSelection = 4,
        MarkingQualification = 5,
        QualfificationHelpmarks = 6,
        MarkingFinal = 7,
        FinalDanceConfirmed = 8,
        FinalAllPlacesSet = 9,
        Signature = 10,
        Message = 11
    }
}
