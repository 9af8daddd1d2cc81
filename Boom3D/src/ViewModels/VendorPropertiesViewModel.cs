/*
 * Loads vendor settings once from vendor.json into the static VendorProperties. The path is
 * resolved against the current working directory. Only a missing file is handled: the default
 * model is kept and its ResellerId is set to Constants.PaddleId.
 */
using Newtonsoft.Json;
using Boom3D.Core;
using Boom3D.Models;
using System.IO;

namespace Boom3D.ViewModels
{
    class VendorPropertiesViewModel
    {
        private static VendorPropertiesViewModel Instance = new VendorPropertiesViewModel();

        public static VendorPropertiesModel VendorProperties = new VendorPropertiesModel();

        internal static void InitVendorProperties()
        {
            Instance.GetData();
        }
        private void GetData()
        {
            try
            {
                VendorProperties = JsonConvert.DeserializeObject<VendorPropertiesModel>(File.ReadAllText("./vendor.json"));
            }
            catch (FileNotFoundException)
            {
                VendorProperties.ResellerId = Constants.PaddleId;
            }
        }
    }
}
