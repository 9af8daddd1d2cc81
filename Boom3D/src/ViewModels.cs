/*
 * Bindable view models for the player, account, audio and settings screens, built with the MVVM
 * Toolkit. Each [ObservableProperty] field gets a generated public property with its first letter
 * upper-cased, such as isDownloadCompleted becoming IsDownloadCompleted, which raises
 * PropertyChanged when its value changes. The classes hold state only; other code sets the
 * properties and views bind to them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;

#pragma warning disable
namespace Boom3D
{
    public partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Several backing fields are public; assigning one directly changes the value without
        /// raising PropertyChanged, so bound views miss it, and the generated property should be
        /// set instead.
        /// </summary>
        [ObservableProperty]
        public bool isDownloadCompleted;

        [ObservableProperty]
        private Media currentlyPlayingMedia;

        /// <summary>
        /// The suggestion, empty-result and history grids start Collapsed and stay hidden until
        /// code sets their generated Visibility properties.
        /// </summary>
        [ObservableProperty]
        private Visibility radioSuggestionsGridVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility playlistSuggestionsGridVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility noSearchResultsGridVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility noRecentSearchGridVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility noUpcomingSongsGridVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility radioSuggestionsHistoryVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility playlistSuggestionsHistoryVisibility = Visibility.Collapsed;

        [ObservableProperty]
        public bool searchPopupStaysOpen;

        [ObservableProperty]
        public string currentlyAudioPlayingApplication;

    }

    public partial class AccountSignInViewModel : ObservableObject
    {
        [ObservableProperty]
        public bool isProgressVisible;

        [ObservableProperty]
        public ServerResponse serverResponse;

        [ObservableProperty]
        public string accountTypeMessage;
    }
    public partial class AccountSignUpViewModel : ObservableObject
    {
        [ObservableProperty]
        public ServerResponse serverResponse;

        [ObservableProperty]
        public string email;

        [ObservableProperty]
        public string accountPage;

        [ObservableProperty]
        public string resendStatus;

        [ObservableProperty]
        public bool isProgressVisible;
    }
    public partial class AudioSettingsViewModel : ObservableObject
    {
        /// <summary>
        /// Both collections start empty rather than null; bound views follow Add and Remove through
        /// ObservableCollection, while replacing a whole collection goes through the generated
        /// setter.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<AudioDeviceViewModel> outputDevices = new();

        [ObservableProperty]
        public ObservableCollection<AudioDeviceCollectedViewModel> remoteOutputDevices = new();

        /// <summary>
        /// This private field still gets a public SelectedRemoteDeviceName property from the
        /// generator.
        /// </summary>
        [ObservableProperty]
        string selectedRemoteDeviceName;
    }
    public partial class AudioDeviceCollectedViewModel : ObservableObject
    {
        [ObservableProperty]
        public string key;
    }
    public partial class SearchViewModel : ObservableObject
    {
        [ObservableProperty]
        public bool isBusy;
    }
    public partial class SignUpViewModel : ObservableObject
    {
        [ObservableProperty]
        public ServerResponse serverResponse;

        [ObservableProperty]
        public string accountTypeMessage;

        [ObservableProperty]
        public string email;

        [ObservableProperty]
        public string password;

        /// <summary>
        /// accountTypeMessage and accountTypeMsg generate two separate properties,
        /// AccountTypeMessage and AccountTypeMsg, which hold independent values.
        /// </summary>
        [ObservableProperty]
        public string accountTypeMsg;
    }
    public partial class SettingsViewModel : ObservableObject
    {
        /// <summary>
        /// IsDownloadCompleted here is separate from the property of the same name on
        /// MainViewModel; setting one does not change the other.
        /// </summary>
        [ObservableProperty]
        public bool isDownloadCompleted;

        [ObservableProperty]
        public bool isDriverInstalling;

        [ObservableProperty]
        public bool isDriverInstComplete;
    }
    public partial class SignInViewModel : ObservableObject
    {
        [ObservableProperty]
        public ServerResponse serverResponse;

        [ObservableProperty]
        public bool isProgressVisible;

        [ObservableProperty]
        public string accountTypeMessage;
    }

    public partial class UserProfileViewModel : ObservableObject
    {
        [ObservableProperty]
        public string email;

        [ObservableProperty]
        public string password;

        [ObservableProperty]
        public string confirmPassword;

        [ObservableProperty]
        public string name;

        [ObservableProperty]
        public string accountType;

    }



}
