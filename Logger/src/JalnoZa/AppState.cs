namespace JalnoZa.Logger
{
    /// <summary>
    /// The licence state reported with analytics events.
    /// </summary>
    public enum AppState
    {
        Expired,
        Purchased,
        Trial,
        TrialExtended
    }
}
