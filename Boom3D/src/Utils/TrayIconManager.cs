/*
 * Puts one icon in the Windows notification area and turns its clicks and its three menu choices
 * into the manager's own events, so the main window subscribes here and not to the WinForms
 * objects. Dispose removes the icon.
 */
using System;
using System.Windows.Forms;
using Boom3D.Core.Properties;

namespace Boom3D.Utils
{
    /// <summary>
    /// The notification-area icon with its Quit, Hide and Show menu; the main window handles the
    /// events.
    /// </summary>
    public class TrayIconManager : IDisposable
    {
        private readonly NotifyIcon _notifyIcon;

        public event MouseEventHandler MouseClick;
        public event EventHandler HideClick;
        public event EventHandler ShowClick;
        public event EventHandler ExitClick;

        public TrayIconManager()
        {
            var menu = new ContextMenuStrip();
            // Items appear in the order added, with Quit at the top. Each raises its event with
            // the manager as sender.
            menu.Items.Add(BoomResources.QuitText, null, (s, e) => ExitClick?.Invoke(this, e));
            menu.Items.Add(BoomResources.HideText, null, (s, e) => HideClick?.Invoke(this, e));
            menu.Items.Add(BoomResources.ShowText, null, (s, e) => ShowClick?.Invoke(this, e));

            // Read from the app's packed resources and disposed when the constructor ends, after
            // the Icon has been built from it.
            using var iconStream = System.Windows.Application.GetResourceStream(
                new Uri("pack://application:,,,/Assets/boom.ico")).Stream;
            _notifyIcon = new NotifyIcon
            {
                Icon = new System.Drawing.Icon(iconStream),
                Text = BoomResources.AppName,
                ContextMenuStrip = menu,
                Visible = true
            };
            _notifyIcon.MouseClick += (s, e) => MouseClick?.Invoke(this, e);
        }

        public void Dispose()
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
