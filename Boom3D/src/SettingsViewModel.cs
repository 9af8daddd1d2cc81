/*
 * Settings page state that pairs the hotkey view model with the shared settings object for
 * binding.
 */
using Boom3D.ViewModels;
using Foundation.Core;

namespace Boom3D;

public class SettingsViewModel : ViewModelBase
{
    public SettingsViewModel(HotkeysViewModel hotkeysViewModel, Settings settings)
    {
        HotkeysViewModel = hotkeysViewModel;
        Settings = settings;
    }

    public HotkeysViewModel HotkeysViewModel { get; }
    public Settings Settings { get; }
}
