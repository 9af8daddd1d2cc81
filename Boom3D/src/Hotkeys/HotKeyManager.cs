/*
 * Keeps the hotkey list and its Win32 registrations on a hidden message-only window, which the
 * first ResetHotkey call creates. Add attaches a hotkey to this manager and registers it; later
 * IsActive changes on that hotkey call back into ResetHotkey. Each WM_HOTKEY message carries the
 * registered id, which WndProc matches against the list before calling the listener, so ids must
 * be unique within one manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Interop;

namespace Boom3D
{
    /// <summary>
    /// Registers the hotkeys with Windows (RegisterHotKey) on a message-only window and passes
    /// each press to the hotkey listener.
    /// </summary>
    public class HotKeyManager : IDisposable
    {
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// Keeps a held-down combination from sending repeated presses.
        /// </summary>
        private const uint MOD_NOREPEAT = 0x4000;
        /// <summary>
        /// -3 is HWND_MESSAGE: the window has no UI and only receives messages.
        /// </summary>
        private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

        private readonly ObservableCollection<Hotkey> _hotkeys = new ObservableCollection<Hotkey>();
        private readonly IHotkeyListener _listener;
        private HwndSource _window;

        public HotKeyManager(IHotkeyListener listener)
        {
            _listener = listener;
            Hotkeys = new ReadOnlyObservableCollection<Hotkey>(_hotkeys);
        }

        public ReadOnlyObservableCollection<Hotkey> Hotkeys { get; }

        public void Add(Hotkey hotkey)
        {
            hotkey.Manager = this;
            _hotkeys.Add(hotkey);
            ResetHotkey(hotkey);
        }

        /// <summary>
        /// Unregisters the hotkey and registers it again if it is active.
        /// </summary>
        public void ResetHotkey(Hotkey hotkey)
        {
            if (_window == null)
            {
                _window = new HwndSource(new HwndSourceParameters("HotKeyManager") { ParentWindow = HWND_MESSAGE, WindowStyle = 0 });
                _window.AddHook(WndProc);
            }
            // Unregistering first lets the same call handle switching a hotkey off as well as on.
            NativeMethods.UnregisterHotKey(_window.Handle, hotkey.Id);
            if (hotkey.IsActive)
            {
                // WPF ModifierKeys have the values of the Win32 MOD_ flags.
                NativeMethods.RegisterHotKey(_window.Handle, hotkey.Id, (uint)hotkey.Modifiers | MOD_NOREPEAT,
                    (uint)KeyInterop.VirtualKeyFromKey(hotkey.Key));
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                // wParam holds the id passed to RegisterHotKey; an id that matches no listed
                // hotkey leaves handled false.
                var hotkey = _hotkeys.FirstOrDefault(h => h.Id == wParam.ToInt32());
                if (hotkey != null)
                {
                    _listener.OnHotkeyPressed(hotkey);
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        public void Dispose()
        {
            if (_window == null)
                return;
            // Hotkeys stay in the list after Dispose, and a later ResetHotkey builds a new window.
            foreach (var hotkey in _hotkeys)
                NativeMethods.UnregisterHotKey(_window.Handle, hotkey.Id);
            _window.Dispose();
            _window = null;
        }
    }
}
