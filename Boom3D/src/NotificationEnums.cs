namespace Boom3D
{
    /// <summary>
    /// FromBoom offers sell the app and are not shown to purchased users.
    /// </summary>
    public enum NotificationType
    {
        FromBoom,
        General
    }

    /// <summary>
    /// Native offers are tried as a toast first; Custom ones open the offer window.
    /// </summary>
    public enum NotificationTheme
    {
        Native,
        Custom
    }

    public enum NotificationStatus
    {
        Available,
        NotAvailable
    }

    /// <summary>
    /// The user's licence state, sent lower-cased as the offer service's user_type.
    /// </summary>
    public enum AppState
    {
        Purchased,
        Trial,
        TrialExtended,
        Expired
    }
}
