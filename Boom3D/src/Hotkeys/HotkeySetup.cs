using System.Windows.Input;
using Foundation.Core;

namespace Boom3D
{
    /// <summary>
    /// Adds the app's hotkeys (Ctrl+Alt+Shift and a letter) to HotKeyManager, active when the
    /// hotkey setting is on.
    /// </summary>
    public class HotkeySetup
    {
        private const ModifierKeys Modifiers = ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift;

        private readonly HotKeyManager _hotKeyManager;
        private readonly Settings _settings;

        public HotkeySetup(HotKeyManager hotKeyManager, Settings settings)
        {
            _hotKeyManager = hotKeyManager;
            _settings = settings;
        }

        /// <summary>
        /// Runs once; later calls (a new main view model) find the hotkeys in place.
        /// </summary>
        public void Setup()
        {
            if (_hotKeyManager.Hotkeys.Count > 0)
                return;
            Add(ServiceName.PowerButton, Key.B);
            Add(ServiceName.Boom3DButton, Key.S);
            Add(ServiceName.EqualizerButton, Key.E);
            Add(ServiceName.EqualizerPresetButton, Key.P);
            Add(ServiceName.OutputDeviceButton, Key.O);
            Add(ServiceName.ShowWindow, Key.W);
        }

        private void Add(ServiceName service, Key key)
        {
            _hotKeyManager.Add(new Hotkey(_hotKeyManager.Hotkeys.Count + 1, service, Modifiers, key)
            {
                IsActive = _settings.IsHotkeyEnabled
            });
        }
    }
}
