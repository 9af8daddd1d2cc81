using System.IO;
using Boom3D.Models;
using Newtonsoft.Json;

namespace Foundation.Core
{
    /// <summary>
    /// The reseller the program was shipped by, read from vendor.json beside the program.
    /// </summary>
    public static class VendorProperties
    {
        /// <summary>
        /// Puts the file's reseller into Settings.Default.Vendor, which the web services are sent.
        /// Without the file, or without a reseller in it, the saved value stays.
        /// </summary>
        public static void Init()
        {
            var path = Path.Combine(ServiceProvider.AppDir, "vendor.json");
            if (File.Exists(path))
            {
                var vendor = JsonConvert.DeserializeObject<VendorPropertiesModel>(File.ReadAllText(path));
                if (!string.IsNullOrEmpty(vendor?.ResellerId))
                {
                    Settings.Default.Vendor = vendor.ResellerId;
                }
            }
        }
    }
}
