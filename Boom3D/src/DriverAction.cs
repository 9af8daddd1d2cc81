namespace Boom3D
{
    /// <summary>
    /// What the driver window offers: an update install or a repair.
    /// </summary>
    public enum DriverAction
    {
        Install,
        Repair
    }

    /// <summary>
    /// Outcome of the driver window; None until a button sets it.
    /// </summary>
    public enum DriverActionResult
    {
        None,
        Success,
        Cancel
    }
}
