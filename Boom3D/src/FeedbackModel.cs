namespace Boom3D
{
    /// <summary>
    /// The view model fills DeviceInfo from Base64DeviceInfoForTechSupport before sending.
    /// </summary>
    public class FeedbackModel
    {
        public string Email { get; set; }
        public string Description { get; set; }
        public string DeviceInfo { get; set; }
    }
}
