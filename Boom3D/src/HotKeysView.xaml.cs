/*
 * Gives the view the hotkey manager's own collection and two commands: one resets a single hotkey,
 * the other sets every hotkey's active flag to the global enabled setting.
 */
using Foundation.Core;
using System.Windows.Input;

namespace Boom3D
{
    public class HotkeysViewModel
    {
        public ICommand ResetCommand { get; }
        public ICommand ToggleHotkeysCommand { get; }

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<Hotkey> Hotkeys
        {
            get;
        }
    
        public HotkeysViewModel(HotKeyManager hotKeyManager)
        {
            this.Hotkeys = hotKeyManager.Hotkeys;

            // Any parameter that is not a Hotkey, including null, makes the command do nothing.
            this.ResetCommand = new RelayCommand((h) =>
            {
                if (h is Hotkey hotkey)
                    hotKeyManager.ResetHotkey(hotkey);
            });

            this.ToggleHotkeysCommand = new RelayCommand((c) =>
            {
                // The command parameter is unused; each hotkey's IsActive follows whatever the
                // setting holds at the moment the command runs.
                if (Settings.Default.IsHotkeyEnabled)
                {
                    foreach (var hotKey in this.Hotkeys)
                        hotKey.IsActive = true;
                }
                else
                {
                    foreach (var hotKey in this.Hotkeys)
                        hotKey.IsActive = false;
                }
            });
        }
    }
}
