using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Boom3D
{
    /// <summary>
    /// Shows an offer as a Windows toast. A click reaches BoomNotificationActivation through the
    /// arguments set here.
    /// </summary>
    public static class ToastManager
    {
        internal const string TypeArgument = "type";
        internal const string UrlArgument = "url";

        /// <summary>
        /// The offer's image is downloaded to a temporary file, as a toast shows local images
        /// only. False when the toast can't be shown, so the caller opens its own window.
        /// </summary>
        public static async Task<bool> ShowToastWithImage(NotificationViewModel notification)
        {
            try
            {
                var builder = new ToastContentBuilder()
                    .AddArgument(TypeArgument, notification.Type.ToString())
                    .AddArgument(UrlArgument, notification.CtaUrl ?? string.Empty)
                    .AddText(notification.Title)
                    .AddText(notification.Description);
                if (notification.MediaUrlHd != null)
                {
                    var imageFile = Path.Combine(Path.GetTempPath(), "offer" + Path.GetExtension(notification.MediaUrlHd.AbsolutePath));
                    using var client = new HttpClient();
                    await File.WriteAllBytesAsync(imageFile, await client.GetByteArrayAsync(notification.MediaUrlHd));
                    builder.AddHeroImage(new Uri(imageFile));
                }
                builder.Show();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
