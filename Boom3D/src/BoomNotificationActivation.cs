using Boom3D.Helpers;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Boom3D
{
    /// <summary>
    /// Acts on a click on an offer toast as the offer window's button does: a FromBoom offer
    /// starts the purchase, any other opens its link.
    /// </summary>
    public static class BoomNotificationActivation
    {
        public static void OnActivated(ToastNotificationActivatedEventArgsCompat e)
        {
            var arguments = ToastArguments.Parse(e.Argument);
            if (!arguments.TryGetValue(ToastManager.TypeArgument, out string type))
                return;
            if (type == NotificationType.FromBoom.ToString())
                ServiceProvider.Get<IStore>().Purchase();
            else if (arguments.TryGetValue(ToastManager.UrlArgument, out string url) && !string.IsNullOrEmpty(url))
                LibraryHelper.StartDefaultBrowser(url);
        }
    }
}
