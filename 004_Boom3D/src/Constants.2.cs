namespace Boom3D
{
    public static partial class Constants
    {
        public static string HelpUrl
        {
            // Built on every read, so it appends the current value of Base64DeviceInfo.
            get { return "https://www.vendor.example/boom/help/win/" + Helpers.LibraryHelper.Base64DeviceInfo; }
        }
    }
}
