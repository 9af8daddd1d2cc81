/*
 * Plays local audio files and internet radio streams through a shared player service, and keeps
 * playback state in application settings so that the other views and the next launch see it. A
 * song starts through PlayAudioFile and a station through HandleRadioStreamOpen. The player's
 * events for buffering, open, end, failure and media keys then update the settings flags or call
 * PlayNext and PlayPrev. What plays next comes from two queues. Up Next is checked first and is
 * mirrored to a stored table. Next From is filled from the current playlist after the selected
 * index, can be shuffled, and is persisted through each item's IsNextFrom flag. The same control
 * runs a search popup over radio or library songs, adds dropped or picked files, runs a sleep
 * timer and restores the last song or station on launch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using JalnoZa.Logger;
using Foundation.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Win32;
using Windows.Devices.Enumeration;
using Boom3D.RadioApp;
using Boom3D.RadioApp.Data;
using Boom3D.Extentions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Audio;

namespace Boom3D
{
    [INotifyPropertyChanged]
    public partial class BoomPlayer : UserControl
    {
        /// <summary>
        /// Set by the constructor. The static callbacks for the search-history and search-type
        /// properties read this field rather than their sender, so they act on the most recently
        /// constructed control.
        /// </summary>
        public static BoomPlayer Instance;
        /// <summary>
        /// Changing the bound value goes through OnAudioDeviceChanged to the player's output
        /// device.
        /// </summary>
        public static readonly DependencyProperty AudioDeviceProperty =
        DependencyProperty.Register("AudioDevice", typeof(DeviceInformation), typeof(BoomPlayer), new PropertyMetadata(null, OnAudioDeviceChanged));

        /// <summary>
        /// Path or URL last handed to the player: a song's Source, or a station's stream URL.
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// The item shown as now playing. For a station it is a built item with Id -1. ClearPlayer
        /// and ResetCurrentPlayingSong set it to null, so code that reads it after those calls
        /// checks for null first.
        /// </summary>
        [ObservableProperty] public PlaylistApp.PlaylistModel currentlyPlayingMedia = new PlaylistApp.PlaylistModel();
        /// <summary>
        /// Radio results for the current search text, filled by radioHelper.PopulateRadiosAsync.
        /// </summary>
        public ObservableCollection<RadioContent> SuggestionRadios { get; set; } = new ObservableCollection<RadioContent>();
        /// <summary>
        /// Library songs whose title contains the search text, ignoring case.
        /// </summary>
        public ObservableCollection<PlaylistApp.PlaylistModel> SuggestionSongs { get; set; } = new ObservableCollection<PlaylistApp.PlaylistModel>();
        /// <summary>
        /// Up Next queue of copies of library rows, matched back to the library by Id. PlayNext
        /// takes from it before Next From. It is rewritten to storage by
        /// ResetAndReloadUpNextPlaylist or UpdateUpNextPlaylistDatabase.
        /// </summary>
        public ObservableCollection<PlaylistApp.UpNextBoomPlaylistModel> UpNextPlaylist { get; set; } = new ObservableCollection<PlaylistApp.UpNextBoomPlaylistModel>();
        /// <summary>
        /// Next From queue, normally the songs of CurrentlyPlayingPlaylist after the selected one.
        /// ShuffleNextFrom and the shuffle button replace the whole collection, so bindings must
        /// follow the generated property rather than hold the old instance.
        /// </summary>
        [ObservableProperty] ObservableCollection<PlaylistApp.PlaylistModel> nextFromPlaylist = new ObservableCollection<PlaylistApp.PlaylistModel>();
        /// <summary>
        /// The list that selectedSongIndex and PreviousSongIndex index into. It is assigned by
        /// reference from library lists such as UniquePlaylistItems, so clearing it in
        /// ResetCurrentPlayingSong clears that shared list too.
        /// </summary>
        public ObservableCollection<PlaylistApp.PlaylistModel> CurrentlyPlayingPlaylist { get; set; } = new ObservableCollection<PlaylistApp.PlaylistModel>();

        public bool ShowIsCorrupt { get; set; } = true;
        public ICommand JoinBoomCommand { get; private set; }

        /// <summary>
        /// Player, analytics and dialog services, resolved from the service locator in the
        /// constructor.
        /// </summary>
        IModernAudioPlayer _audioPlayer;
        IAnalytics _analyticsLogger;
        IDialogService _dialogService;
        /// <summary>
        /// Position of the current song in CurrentlyPlayingPlaylist, or -1 when there is none.
        /// PlayAndLoad and PlayPrev set it, and PlayNext advances it and wraps it to 0 after the
        /// last item.
        /// </summary>
        public int selectedSongIndex = -1;
        /// <summary>
        /// Shared radio state: the selected station, the favourites list and the radio search
        /// history.
        /// </summary>
        RadioHelper radioHelper;
        /// <summary>
        /// Position and duration text in mm:ss, written by ShowPlayerTimes.
        /// </summary>
        [ObservableProperty] string currentTimeText = "00:00";
        public TimeSpan TotalTime { get; set; }
        [ObservableProperty] string totalTimeText;

        /// <summary>
        /// SleepTimer replaces this with a new timer each time. The instance made in the
        /// constructor lets Stop be called safely before any timer has been set.
        /// </summary>
        DispatcherTimer _sleepTimer;

        int random = Settings.Default.Playlist.PlaylistSelectedIndex;
        private RadioContent MouseHoveredRadio { get; set; }
        /// <summary>
        /// Visibility of the search popup's panels. The search code shows one of them and collapses
        /// the others: radio results, radio history, playlist results, playlist history, no
        /// results, or no recent searches.
        /// </summary>
        [ObservableProperty] Visibility noUpcomingSongsGridVisibility;
        [ObservableProperty] Visibility radioSuggestionsGridVisibility = Visibility.Collapsed;
        [ObservableProperty] Visibility playlistSuggestionsGridVisibility = Visibility.Collapsed;
        [ObservableProperty] Visibility noSearchResultsGridVisibility = Visibility.Collapsed;
        [ObservableProperty] Visibility noRecentSearchGridVisibility = Visibility.Collapsed;
        [ObservableProperty] Visibility radioSuggestionsHistoryVisibility = Visibility.Collapsed;
        [ObservableProperty] Visibility playlistSuggestionsHistoryVisibility = Visibility.Collapsed;
        /// <summary>
        /// Backing field for SearchText, whose setter reruns the search on every assignment.
        /// </summary>
        private string _SearchText;
        [ObservableProperty]
        bool searchPopupStaysOpen;
        private bool _playlistPopupStaysOpen;

        /// <summary>
        /// Playlist search history, shared by all instances. It is loaded in InitPlayerContent and
        /// extended when a search result is played.
        /// </summary>
        public static ObservableCollection<PlaylistApp.PlaylistSearchHistory> PlaylistSearchHistoryCollection { get; set; } = new ObservableCollection<PlaylistApp.PlaylistSearchHistory>();
        /// <summary>
        /// The two search scopes. Static fields initialize in text order, so this list exists
        /// before SelectedSearchTypeProperty further down takes its first entry, Radio, as its
        /// default value. Moving it below that field would break the registration.
        /// </summary>
        public static ObservableCollection<LibraryItem> SearchTypeOptionsList { get; set; } = new ObservableCollection<LibraryItem> {
            new LibraryItem(){ Id= 0, Title=Loc.LocStrings.RadioText, Type=LibraryType.Radio},
            new LibraryItem(){ Id= 0, Title=Loc.LocStrings.MyPlaylistsText, Type=LibraryType.DefaultPlaylist}
        };
        private bool _isPlaylistPopupOpen;
        private bool _isProgressVisible;
        private bool _isSearchProgressVisible;
        private bool _isJoinBoomVisible;
        /// <summary>
        /// Counters for the add-files overlay. Both are reset to zero after each add pass.
        /// FilesAddedCount also tells PlayAndAddSongToUpNext how many of the newest library songs
        /// to queue.
        /// </summary>
        int filesAddedCount;
        int totalFilesCount;
        /// <summary>
        /// Raised after dropped files have been added and sorted, with the drop's sender and null
        /// arguments.
        /// </summary>
        public event RoutedEventHandler FileLoaded;
        /// <summary>
        /// When this is Manual, PlayAudioFile checks that the file exists and returns its path
        /// instead of playing. The play, next, previous, search and queue handlers set it to
        /// Manual.
        /// </summary>
        public LoadSongFuncCallType LoadSongCallType { get; set; }
        /// <summary>
        /// Instance is set first so that static property callbacks reading it find this control.
        /// The player's events are wired before InitPlayerContent, which may resume the last song
        /// or rebuild the last station.
        /// </summary>
        public BoomPlayer()
        {
            Instance = this;
            InitializeComponent();
            InitCommands();
            _analyticsLogger = ServiceProvider.Get<IAnalytics>();
            _dialogService = ServiceProvider.Get<IDialogService>();
            _audioPlayer = ServiceProvider.Get<IModernAudioPlayer>();
            _audioPlayer.IsRealTimePlayback = true;
            radioHelper = ServiceProvider.Get<RadioHelper>();
            // Logoff, remote or console disconnect, suspend and session end all clear the playing
            // flags in settings.
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(OnSessionSwitch);
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            Application.Current.SessionEnding += new SessionEndingCancelEventHandler(App_SessionEnding);
            _audioPlayer.BufferingStarted += _audioPlayer_BufferingStarted;
            _audioPlayer.BufferingEnded += _audioPlayer_BufferingEnded;
            _audioPlayer.MediaPlaying += _audioPlayer_MediaPlaying;
            _audioPlayer.MediaOpened += _audioPlayer_MediaOpened;
            _audioPlayer.MediaEnded += _audioPlayer_MediaEnded;
            _audioPlayer.MediaFailed += _audioPlayer_MediaFailed;
            _audioPlayer.NextButtonPressed += _audioPlayer_NextButtonPressed;
            _audioPlayer.PreviousButtonPressed += _audioPlayer_PreviousButtonPressed;
            _audioPlayer.PlayPauseButtonPressed += _audioPlayer_PlayPauseButtonPressed;
            // Starts at the saved volume. PlayerVolumeSlider_ValueChanged changes it afterwards.
            _audioPlayer.Volume = Settings.Default.Player.PlayerVolume;
            _audioPlayer.CanPlayOnResume = false;
            // The info area binds directly to the player object's own properties.
            InfoGrid.DataContext = _audioPlayer;
            // Loads the library, restores the last song or station, and loads the Up Next queue
            // and search history.
            InitPlayerContent();
            FavouriteRadiosDataAccess.Instance.LoadFavouriteRadios(radioHelper.FavouritesRadios, true);
            RadioSearchHistoryDataAccess.Instance.LoadRadioSearchHistory(radioHelper.RadioSearchHistoryCollection);
            // Cleared after the restore, so the control starts in the not-playing state whatever
            // InitPlayerContent resumed.
            Settings.Default.Player.IsPlayerPlaying = false;
            _sleepTimer = new DispatcherTimer();
        }
        public DeviceInformation AudioDevice
        {
            get => (DeviceInformation)GetValue(AudioDeviceProperty);
            set => SetValue(AudioDeviceProperty, value);
        }

        static void OnAudioDeviceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BoomPlayer)?.OnAudioDeviceChanged((DeviceInformation)e.NewValue);
        }


        /// <summary>
        /// InitializeComponent runs before _audioPlayer is assigned, so a device bound in XAML can
        /// arrive while the player is still null. That value is not passed on.
        /// </summary>
        void OnAudioDeviceChanged(DeviceInformation newDevice)
        {
            if (_audioPlayer != null)
            {
                _audioPlayer.AudioDevice = newDevice;
            }
        }

        public void AddAudioEffect(string classId, bool isOptional, Windows.Foundation.Collections.IPropertySet props)
        {
            _audioPlayer.AddAudioEffect(classId, false, props);
        }

        /// <summary>
        /// Application shutdown clears all three playing flags.
        /// </summary>
        private void App_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            Settings.Default.Player.IsPlayerPlaying = false;
            Settings.Default.Radio.IsRadioPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
        }

        /// <summary>
        /// Only remote disconnect, logoff and console disconnect count. Locking or unlocking the
        /// session leaves the flags alone.
        /// </summary>
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.RemoteDisconnect ||
       e.Reason == SessionSwitchReason.SessionLogoff || e.Reason == SessionSwitchReason.ConsoleDisconnect)
            {
                Settings.Default.Player.IsPlayerPlaying = false;
                Settings.Default.Radio.IsRadioPlaying = false;
                Settings.Default.Player.IsMediaPlaying = false;
            }
        }

        /// <summary>
        /// Only Suspend clears the flags. Resuming from suspend changes nothing here.
        /// </summary>
        private static void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                Settings.Default.Player.IsPlayerPlaying = false;
                Settings.Default.Radio.IsRadioPlaying = false;
                Settings.Default.Player.IsMediaPlaying = false;
            }
        }

        /// <summary>
        /// Media-key play/pause only flips a settings flag and makes no player call. While the
        /// radio view is open it flips the radio flag, otherwise the player flag.
        /// </summary>
        private void _audioPlayer_PlayPauseButtonPressed(object sender, EventArgs e)
        {
            if (Settings.Default.Radio.IsRadioPlayerOpen)
            {
                Settings.Default.Radio.IsRadioPlaying = !Settings.Default.Radio.IsRadioPlaying;
                return;
            }
            Settings.Default.Player.IsPlayerPlaying = !Settings.Default.Player.IsPlayerPlaying;
        }

        private void _audioPlayer_PreviousButtonPressed(object sender, EventArgs e)
        {
            PlayPrev();
        }

        private void _audioPlayer_NextButtonPressed(object sender, EventArgs e)
        {
            PlayNext();
        }

        /// <summary>
        /// Maps the playback state onto one flag: the radio flag while the radio view is open,
        /// otherwise the player flag. Opening, Buffering and Playing set it true, None and Paused
        /// set it false, and any other state changes nothing. An exception clears only the player
        /// flag.
        /// </summary>
        private void _audioPlayer_CurrentStateChanged(Windows.Media.Playback.MediaPlayer sender, object args)
        {
            try
            {
                switch (sender.PlaybackSession.PlaybackState)
                {

                    case Windows.Media.Playback.MediaPlaybackState.None:
                        if (Settings.Default.Radio.IsRadioPlayerOpen)
                        {
                            Settings.Default.Radio.IsRadioPlaying = false;
                            return;
                        }
                        Settings.Default.Player.IsPlayerPlaying = false;
                        return;
                    case Windows.Media.Playback.MediaPlaybackState.Opening:
                        if (Settings.Default.Radio.IsRadioPlayerOpen)
                        {
                            Settings.Default.Radio.IsRadioPlaying = true;
                            return;
                        }
                        Settings.Default.Player.IsPlayerPlaying = true;
                        return;
                    case Windows.Media.Playback.MediaPlaybackState.Buffering:
                        if (Settings.Default.Radio.IsRadioPlayerOpen)
                        {
                            Settings.Default.Radio.IsRadioPlaying = true;
                            return;
                        }
                        Settings.Default.Player.IsPlayerPlaying = true;
                        return;
                    case Windows.Media.Playback.MediaPlaybackState.Playing:
                        if (Settings.Default.Radio.IsRadioPlayerOpen)
                        {
                            Settings.Default.Radio.IsRadioPlaying = true;
                            return;
                        }
                        Settings.Default.Player.IsPlayerPlaying = true;
                        return;

                    case Windows.Media.Playback.MediaPlaybackState.Paused:
                        if (Settings.Default.Radio.IsRadioPlayerOpen)
                        {
                            Settings.Default.Radio.IsRadioPlaying = false;
                            return;
                        }
                        Settings.Default.Player.IsPlayerPlaying = false;
                        return;
                }
            }
            catch (Exception)
            {
                Settings.Default.Player.IsPlayerPlaying = false;
            }
        }

        /// <summary>
        /// Shows the spinner and disables play/pause until BufferingEnded. The selected station and
        /// its copy in the favourites list are marked as not loaded. The favourites lookup uses
        /// First, so a station marked as favourite needs a matching Permalink in FavouritesRadios.
        /// </summary>
        private void _audioPlayer_BufferingStarted(Windows.Media.Playback.MediaPlayer sender, object e)
        {

            IsProgressVisible = true;
            Settings.Default.Player.IsPlayPauseButtonEnabled = false;
            if (radioHelper.selectedRadio != null)
            {
                radioHelper.selectedRadio.IsLoaded = false;
                if (radioHelper.selectedRadio.FavouriteStatus)
                {
                    RadioContent selectedItem = radioHelper.FavouritesRadios.Where(radio => radio.Permalink == radioHelper.selectedRadio.Permalink).First();
                    selectedItem.IsLoaded = false;
                }
            }
        }

        /// <summary>
        /// Undoes BufferingStarted. IsMediaPlaying is set here only when a station is selected, so
        /// buffering for a song leaves it as it is.
        /// </summary>
        private void _audioPlayer_BufferingEnded(Windows.Media.Playback.MediaPlayer sender, object e)
        {
            IsProgressVisible = false;
            Settings.Default.Player.IsPlayPauseButtonEnabled = true;
            if (radioHelper.selectedRadio != null)
            {
                radioHelper.selectedRadio.IsLoaded = true;
                Settings.Default.Player.IsMediaPlaying = true;
                if (radioHelper.selectedRadio.FavouriteStatus)
                {
                    RadioContent selectedItem = radioHelper.FavouritesRadios.Where(radio => radio.Permalink == radioHelper.selectedRadio.Permalink).First();
                    selectedItem.IsLoaded = true;
                }
            }
        }

        /// <summary>
        /// Clears the station's playing marks, stops the player and clears all playing flags. A
        /// dialog appears only while the radio view is open, and it is shown through the dispatcher
        /// because player events can arrive off the UI thread.
        /// </summary>
        private void _audioPlayer_MediaFailed(Windows.Media.Playback.MediaPlayer sender, Windows.Media.Playback.MediaPlayerFailedEventArgs args)
        {
            ResetPreviouslyPlayingRadio();
            Settings.Default.Player.IsPlayPauseButtonEnabled = true;
            IsProgressVisible = false;
            _audioPlayer.Stop();
            Settings.Default.Player.IsPlayerPlaying = false;
            Settings.Default.Radio.IsRadioPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
            if (Settings.Default.Radio.IsRadioPlayerOpen)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _dialogService.ShowDialog(Loc.LocStrings.RadioUnavailableMessage, DialogBoxButtons.Primary, "", "", "Ok", "Cancel", "Close");
                });
            }
        }

        /// <summary>
        /// A station that ends is stopped and its flags are cleared. A song that ends moves on
        /// through PlayNext, which applies the repeat mode and the queues.
        /// </summary>
        private void _audioPlayer_MediaEnded(Windows.Media.Playback.MediaPlayer sender, object args)
        {
            if (Settings.Default.Radio.IsRadioPlayerOpen)
            {
                _audioPlayer.Stop();
                Settings.Default.Player.IsPlayerPlaying = false;
                Settings.Default.Radio.IsRadioPlaying = false;
                Settings.Default.Player.IsMediaPlaying = false;
                return;
            }
            IsProgressVisible = false;
            PlayNext();
        }

        private void _audioPlayer_MediaPlaying(object sender, object e)
        {
            // The local holds milliseconds, the unit of both the saved PlayerTime and the slider.
            // LoadOnLaunch passes the saved PlayerTime to Resume to continue from this point.
            var seconds = _audioPlayer.PlayerData.CurrentPosition.TotalMilliseconds;
            Settings.Default.Player.PlayerTime = seconds;
            ProgressSlider.SelectionEnd = seconds;
            ShowPlayerTimes();
        }

        /// <summary>
        /// Raised on the player's own thread once a file or stream is opened, with PlayerData
        /// already holding its duration.
        /// </summary>
        private void _audioPlayer_MediaOpened(Windows.Media.Playback.MediaPlayer sender, object args)
        {
            // ShowPlayerTimes sets control properties, so it has to run on the UI dispatcher.
            Application.Current.Dispatcher.Invoke(ShowPlayerTimes);
        }

        /// <summary>
        /// The seek bar runs in milliseconds, the unit Seek takes; the times read mm:ss.
        /// </summary>
        private void ShowPlayerTimes()
        {
            var data = _audioPlayer.PlayerData;
            // No data yet leaves the slider and both texts unchanged.
            if (data == null)
            {
                return;
            }
            // For a track of 3 minutes 25.5 seconds, Maximum is 205500 and TotalTimeText reads
            // "03:25".
            ProgressSlider.Maximum = data.AudioDuration.TotalMilliseconds;
            ProgressSlider.Value = data.CurrentPosition.TotalMilliseconds;
            CurrentTimeText = data.CurrentPosition.ToString(@"mm\:ss");
            TotalTimeText = data.AudioDuration.ToString(@"mm\:ss");
        }

        private void InitCommands()
        {
            JoinBoomCommand = new RelayCommand(JoinBoom);
        }

        /// <summary>
        /// The library is loaded first so that GetPlaylistItemsByPlaylistType in LoadOnLaunch finds
        /// the saved song. The player area stays hidden unless LoadOnLaunch restores something.
        /// </summary>
        private void InitPlayerContent()
        {

            PlaylistApp.Data.PlaylistDataAccess.Instance.LoadAllSongsPlaylist(PlaylistController.AllSongsPlaylistItems, PlaylistController.UniquePlaylistItems);

            PlayerGrid.Visibility = Visibility.Collapsed;
            LoadOnLaunch();
            UpdateUpNextPlaylist();

            PlaylistApp.Data.PlaylistSearchHistoryDataAccess.Instance.LoadPlaylistSearchHistory(PlaylistSearchHistoryCollection);
        }
        /// <summary>
        /// Async void, called from the constructor. A saved station is rebuilt without playing.
        /// Otherwise a saved song location shows the player and resumes that file at the saved
        /// time. Next From is then rebuilt from the items still flagged IsNextFrom in storage and
        /// shuffled if shuffle is on. If the saved Id is not in the list, selectedSong is null and
        /// the index is -1.
        /// </summary>
        private async void LoadOnLaunch()
        {
            var collection = GetPlaylistItemsByPlaylistType();
            var selectedSong = collection.FirstOrDefault(item => item.Id == Settings.Default.PlayerData.SelectedSongId);
            if (Settings.Default.Radio.IsRadioSelected)
            {
                UpdateRadioPlayer();
            }
            else if (!string.IsNullOrEmpty(Settings.Default.PlayerData.SelectedSongLocation))
            {
                PlayerGrid.Visibility = Visibility.Visible;
                CurrentlyPlayingPlaylist = collection;
                selectedSongIndex = collection.IndexOf(selectedSong);
                CurrentlyPlayingMedia = selectedSong;
                _audioPlayer.Resume(Settings.Default.PlayerData.SelectedSongLocation, Settings.Default.Player.PlayerTime);
            }
            NextFromPlaylist.Clear();
            // Index -1 makes AddToNextFromList start at item 0, so every flagged item is taken in
            // list order.
            await AddToNextFromList(new ObservableCollection<PlaylistApp.PlaylistModel>(collection.Where(i => i.IsNextFrom == true)), -1);
            ShuffleNextFrom();
        }

        /// <summary>
        /// Called when a song is picked within a playlist. After the song starts, Next From holds
        /// the items after selectedIndex, shuffled if shuffle is on, and is stored. For example, a
        /// list of 5 with index 2 queues items 3 and 4. A non-null result means the file is
        /// missing: the dialog shows its path, and PlayNext then moves on using the queue already
        /// rebuilt.
        /// </summary>
        internal async void PlayAndLoad(ObservableCollection<PlaylistApp.PlaylistModel> collection, PlaylistApp.PlaylistModel selectedSong, int selectedIndex)
        {
            CurrentlyPlayingPlaylist = collection;
            selectedSongIndex = selectedIndex;
            // Marked here; PlayAudioFile sets it back to false once the song actually starts.
            selectedSong.IsNextFrom = true;
            var tempForPlayAudio = await PlayAudioFile(selectedSong, true);
            string NullVal = tempForPlayAudio;
            NextFromPlaylist.Clear();
            await AddToNextFromList(collection, selectedIndex);
            ShuffleNextFrom();
            UpdateNextFromPlaylistDatabase();
            if (NullVal != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _dialogService.ShowDialog(Loc.LocStrings.FileDoesntExistText + "\n" + NullVal, DialogBoxButtons.PrimarySecondary, "", "", "Ok", "Cancel", "Close");
                });
                PlayNext();
            }
        }
        /// <summary>
        /// The loop runs on a worker thread, but each Add goes through the dispatcher because the
        /// bound collection must change on the UI thread. Items are copied from selectedIndex + 1
        /// to the end. For a list of 4, index 1 adds items 2 and 3, index 3 adds nothing, and index
        /// -1 adds all of them.
        /// </summary>
        private async Task AddToNextFromList(ObservableCollection<PlaylistApp.PlaylistModel> collection, int selectedIndex)
        {
            await Task.Run(() =>
            {
                for (int i = selectedIndex + 1; i < collection.Count; i++)
                {
                    PlaylistApp.PlaylistModel item = collection[i];
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NextFromPlaylist.Add(item);
                    });
                }
            });
        }
        void AddPreviousSongs()
        {
            // && binds tighter than ||, so this reads (repeat All and an index of 0 or more) or
            // shuffle on. The songs before the current index are then appended.
            if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.All && selectedSongIndex > -1 || Settings.Default.Player.IsShuffleOn)
            {
                for (int i = 0; i < selectedSongIndex; i++)
                {
                    NextFromPlaylist.Add(CurrentlyPlayingPlaylist[i]);
                }
            }
        }
        /// <summary>
        /// An empty queue or shuffle being off leaves it untouched. Otherwise the queue is replaced
        /// by the result of Shuffle through the generated setter, which raises the change, so
        /// bindings move to the new collection.
        /// </summary>
        private void ShuffleNextFrom()
        {
            if (NextFromPlaylist.Count > 0 && Settings.Default.Player.IsShuffleOn)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {

                    NextFromPlaylist = CollectionExtentions.Shuffle(NextFromPlaylist);
                });
            }
        }
        void AddPreviousSongsOnLaunch()
        {
            // Same precedence as AddPreviousSongs. The loop runs up to and including
            // PreviousSongIndex and adds only items still flagged IsNextFrom, other than the
            // current song.
            if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.All && Settings.Default.Player.PreviousSongIndex > -1 || Settings.Default.Player.IsShuffleOn)
            {
                for (int i = 0; i <= Settings.Default.Player.PreviousSongIndex; i++)
                {
                    PlaylistApp.PlaylistModel item = CurrentlyPlayingPlaylist[i];
                    if (item.Id != CurrentlyPlayingMedia.Id && item.IsNextFrom)
                    {
                        NextFromPlaylist.Add(CurrentlyPlayingPlaylist[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Maps the saved playlist type to its list. An empty string or "AllSongsPlaylistViewModel"
        /// gives the unique library list. The three built-in lists match by class name, so
        /// "RecentlyAddedPlaylist" matches the literal used in TogglePlayer. Any other value loads
        /// the user playlist named in settings and returns UserPlaylistItems.
        /// </summary>
        private static ObservableCollection<PlaylistApp.PlaylistModel> GetPlaylistItemsByPlaylistType()
        {
            if (Settings.Default.PlayerData.SelectedPlaylistType == "AllSongsPlaylistViewModel" || Settings.Default.PlayerData.SelectedPlaylistType == "")
            {
                return PlaylistController.UniquePlaylistItems;
            }
            else if (Settings.Default.PlayerData.SelectedPlaylistType == typeof(PlaylistApp.RecentlyAddedPlaylist).Name)
            {
                return PlaylistApp.RecentlyAddedPlaylist.Instance.PlaylistItems;
            }
            else if (Settings.Default.PlayerData.SelectedPlaylistType == typeof(PlaylistApp.RecentlyPlayedPlaylist).Name)
            {
                return PlaylistApp.RecentlyPlayedPlaylist.Instance.PlaylistItems;
            }
            else if (Settings.Default.PlayerData.SelectedPlaylistType == typeof(PlaylistApp.MostPlayedPlaylist).Name)
            {
                return PlaylistApp.MostPlayedPlaylist.Instance.PlaylistItems;
            }
            else
            {
                PlaylistController.LoadUserPlaylist(Settings.Default.PlayerData.SelectedUserPlaylistName, null);
                return PlaylistController.UserPlaylistItems;
            }
        }

        #region Radio
        /// <summary>
        /// Rebuilds the saved station at launch from settings without starting it: Stream gets
        /// false here where HandleRadioStreamOpen passes true, and every playing flag ends up
        /// false. Radio mode is still marked open, so media keys and ToggleRadioPlayer act on this
        /// station.
        /// </summary>
        private void UpdateRadioPlayer()
        {
            Settings.Default.Playlist.PlaylistSelectedIndex = -1;
            byte[] imageByte;
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    // A failed or invalid logo download leaves an empty image rather than stopping
                    // the restore.
                    imageByte = webClient.DownloadData(Settings.Default.PlayerData.SelectedRadioImageURL);
                }
            }
            catch (Exception)
            {
                imageByte = Array.Empty<byte>();
            }
            PlayerGrid.Visibility = Visibility.Visible;
            var tempfile = new PlaylistApp.PlaylistModel
            {
                Title = Settings.Default.PlayerData.SelectedRadioTitle,
                Artist = Settings.Default.PlayerData.SelectedRadioDescription,
                Album = Settings.Default.PlayerData.SelectedRadioDescription,
                Source = Settings.Default.PlayerData.SelectedRadioURL,
                Description = Settings.Default.PlayerData.SelectedRadioDescription,
                AlbumArt = imageByte
            };
            radioHelper.selectedRadio = new RadioContent { Name = Settings.Default.PlayerData.SelectedRadioTitle, Description = Settings.Default.PlayerData.SelectedRadioDescription, Permalink = Settings.Default.PlayerData.SelectedRadioPermalink, SmallLogo = Settings.Default.PlayerData.SelectedRadioImageURL, CurrentlyPlaying = false };
            _audioPlayer.Stream(tempfile, false);
            Settings.Default.Player.IsPlayPauseButtonEnabled = true;
            Settings.Default.Player.IsPlayerPlaying = false;
            Settings.Default.Radio.IsRadioPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
            Settings.Default.Radio.IsRadioPlayerOpen = true;
            Settings.Default.Playlist.NoUpcomingSongs = true;
            // CurrentlyPlayingMedia is left unchanged here; only FilePath records the stream URL.
            FilePath = tempfile.Source;
        }
        #endregion

        /// <summary>
        /// A failed parse leaves the default zero, so "abc" gives 0. "00:03:25" gives 205000, while
        /// "03:25" parses as 3 hours 25 minutes and gives 12300000.
        /// </summary>
        private double GetTimeInMilliseconds(string Time)
        {
            TimeSpan ts;
            TimeSpan.TryParse(Time, out ts);
            return ts.TotalMilliseconds;
        }
        /// <summary>
        /// Fire-and-forget on a worker thread. All stored IsNextFrom flags are cleared, then each
        /// queued item is flagged and written, which is what LoadOnLaunch later reads back. Any
        /// exception is swallowed, leaving storage partly written.
        /// </summary>
        private async void UpdateNextFromPlaylistDatabase()
        {
            await Task.Run(() =>
            {
                try
                {
                    PlaylistApp.Data.PlaylistDataAccess.ResetIsNextFromStatus();
                    foreach (var item in NextFromPlaylist)
                    {
                        item.IsNextFrom = true;
                        PlaylistApp.Data.PlaylistDataAccess.UpdateIsNextFromValueInPlaylist(item);
                    }
                }
                catch (Exception)
                {
                }
            });

        }
        #region SearchPopup
        /// <summary>
        /// Closed when mini mode turns on and when the join placeholder is clicked.
        /// </summary>
        public bool IsRadioControlOpen
        {
            get { return (bool)GetValue(IsRadioControlOpenProperty); }
            set { SetValue(IsRadioControlOpenProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsRadioControlOpen.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsRadioControlOpenProperty =
            DependencyProperty.Register("IsRadioControlOpen", typeof(bool), typeof(BoomPlayer), new PropertyMetadata(false));

        public object SelectedRadioSearchHistoryItem
        {
            get { return GetValue(SelectedRadioSearchHistoryItemProperty); }
            set { SetValue(SelectedRadioSearchHistoryItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedRadioSearchHistoryItemProperty =
            DependencyProperty.Register("SelectedRadioSearchHistoryItem", typeof(object), typeof(BoomPlayer), new PropertyMetadata(null, OnSelectedRadioSearchHistoryItemChanged));
        /// <summary>
        /// Picking a radio history entry focuses the search box once the control is loaded, then
        /// writes the entry's title to SearchText, whose setter runs the search. A null value, such
        /// as a cleared selection, stops after the focus step.
        /// </summary>
        static void OnSelectedRadioSearchHistoryItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Instance.IsLoaded)
            {
                Instance.SearchTextbox.Focus();
            }
            if (e.NewValue == null) { return; }
            var searchItem = (RadioSearchHistory)e.NewValue;
            Instance.SearchText = searchItem.Title;
        }

        public object SelectedPlaylistSearchHistoryItem
        {
            get { return GetValue(SelectedPlaylistSearchHistoryItemProperty); }
            set { SetValue(SelectedPlaylistSearchHistoryItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedPlaylistSearchHistoryItemProperty =
            DependencyProperty.Register("SelectedPlaylistSearchHistoryItem", typeof(object), typeof(BoomPlayer), new PropertyMetadata(null, OnSelectedPlaylistSearchHistoryItemChanged));
        /// <summary>
        /// Same as the radio history callback, for playlist history entries.
        /// </summary>
        static void OnSelectedPlaylistSearchHistoryItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Instance.IsLoaded)
            {
                Instance.SearchTextbox.Focus();
            }
            if (e.NewValue == null) { return; }
            var searchItem = (PlaylistApp.PlaylistSearchHistory)e.NewValue;
            Instance.SearchText = searchItem.Title;
        }

        public LibraryItem SelectedSearchType
        {
            get { return (LibraryItem)GetValue(SelectedSearchTypeProperty); }
            set { SetValue(SelectedSearchTypeProperty, value); }
        }

        public static readonly DependencyProperty SelectedSearchTypeProperty =
            DependencyProperty.Register("SelectedSearchType", typeof(LibraryItem), typeof(BoomPlayer), new PropertyMetadata(SearchTypeOptionsList[0], OnSelectedSearchTypeItemChanged));
        /// <summary>
        /// A null new value is ignored, so the scope never becomes null through this path.
        /// </summary>
        static void OnSelectedSearchTypeItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) { return; }
            (d as BoomPlayer)?.OnSelectedSearchTypeItemChanged((LibraryItem)e.OldValue, (LibraryItem)e.NewValue);
        }
        /// <summary>
        /// Sets the popup's panels for the new scope. Radio while logged out shows only the join
        /// prompt. Empty text shows the scope's history, or the no-recent panel if the history is
        /// empty. Non-empty text shows the results grid. Finally the search is rerun so the results
        /// match the new scope.
        /// </summary>
        void OnSelectedSearchTypeItemChanged(LibraryItem oldValue, LibraryItem newValue)
        {
            if (Instance != null)
            {
                if (Instance.IsLoaded)
                {
                    Instance.SearchTextbox.Focus();
                }
            }
            if (newValue.Type == LibraryType.Radio)
            {
                if (!Settings.Default.UserInfo.IsLoggedIn)
                {
                    Instance.IsJoinBoomVisible = true;
                    Instance.NoRecentSearchGridVisibility = Visibility.Collapsed;
                    Instance.NoSearchResultsGridVisibility = Visibility.Collapsed;
                    Instance.RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                    Instance.RadioSuggestionsGridVisibility = Visibility.Collapsed;
                    Instance.PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
                }
                else if (Instance.SearchText == null || Instance.SearchText == "")
                {
                    if (radioHelper.RadioSearchHistoryCollection.Count == 0)
                    {
                        Instance.NoRecentSearchGridVisibility = Visibility.Visible;
                    }
                    else
                    {
                        Instance.RadioSuggestionsHistoryVisibility = Visibility.Visible;
                    }
                }
                else
                {
                    Instance.RadioSuggestionsGridVisibility = Visibility.Visible;
                }
                Instance.PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                Instance.PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
            }
            else
            {
                Instance.IsJoinBoomVisible = false;
                Instance.RadioSuggestionsGridVisibility = Visibility.Collapsed;
                Instance.RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                if (Instance.SearchText == null || Instance.SearchText == "")
                {
                    if (PlaylistSearchHistoryCollection.Count == 0)
                    {
                        Instance.NoRecentSearchGridVisibility = Visibility.Visible;
                        Instance.RadioSuggestionsGridVisibility = Visibility.Collapsed;
                        Instance.RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                        Instance.NoSearchResultsGridVisibility = Visibility.Collapsed;
                        Instance.PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                        Instance.PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Instance.RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                        Instance.PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                        Instance.RadioSuggestionsGridVisibility = Visibility.Collapsed;
                        Instance.NoSearchResultsGridVisibility = Visibility.Collapsed;
                        Instance.NoRecentSearchGridVisibility = Visibility.Collapsed;
                        Instance.PlaylistSuggestionsHistoryVisibility = Visibility.Visible;
                    }
                }
                else
                {
                    Instance.PlaylistSuggestionsGridVisibility = Visibility.Visible;
                }
            }
            // This self-assignment is not a no-op: the setter calls SearchTextChanged even when
            // the value is equal, so results are fetched again for the new scope. Null text skips
            // it.
            if (Instance.SearchText != null)
            {
                Instance.SearchText = Instance.SearchText;
            }
        }


        /// <summary>
        /// Async void, called from the SearchText setter. Empty text while the popup is closed
        /// returns at once, so clearing the box after the popup has closed does not reopen it. Any
        /// other case opens the popup. A radio search while logged out then returns and leaves the
        /// join prompt as it is.
        /// </summary>
        private async void SearchTextChanged()
        {
            if ((!IsSearchPopupOpen && SearchText == ""))
            {
                return;
            }
            IsSearchPopupOpen = true;
            if (SelectedSearchType == null)
            {
                return;
            }
            if (SelectedSearchType.Type == LibraryType.Radio)
            {
                if (!Settings.Default.UserInfo.IsLoggedIn)
                {
                    return;
                }

                // Cleared before anything else, so results for the old text never stay next to the
                // new panels.
                SuggestionRadios.Clear();
                if (SearchText != "" && SearchBoxPopup != null && SearchText != null)
                {
                    RadioSuggestionsGridVisibility = Visibility.Visible;
                    RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                    NoRecentSearchGridVisibility = Visibility.Collapsed;
                    NoSearchResultsGridVisibility = Visibility.Collapsed;
                    PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                    PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
                    SuggestionRadios.Clear();
                    IsSearchProgressVisible = true;
                    // The spinner stays on while the remote search runs. An empty result
                    // afterwards shows the no-results panel over the empty grid.
                    await radioHelper.PopulateRadiosAsync(SuggestionRadios, SearchText, 1);
                    IsSearchProgressVisible = false;
                    if (SuggestionRadios.Count == 0)
                    {
                        NoSearchResultsGridVisibility = Visibility.Visible;
                    }
                }
                else if (SearchText == null || (SearchBoxPopup != null && SearchText == ""))
                {
                    if (radioHelper.RadioSearchHistoryCollection.Count == 0)
                    {
                        NoRecentSearchGridVisibility = Visibility.Visible;
                        NoSearchResultsGridVisibility = Visibility.Collapsed;
                        RadioSuggestionsGridVisibility = Visibility.Collapsed;
                        RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                        PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                        PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
                        IsSearchProgressVisible = false;
                    }
                    else
                    {
                        RadioSuggestionsHistoryVisibility = Visibility.Visible;
                        PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                        RadioSuggestionsGridVisibility = Visibility.Collapsed;
                        NoRecentSearchGridVisibility = Visibility.Collapsed;
                        NoSearchResultsGridVisibility = Visibility.Collapsed;
                        PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
                        IsSearchProgressVisible = false;
                    }
                }
            }
            else if (SelectedSearchType.Type == LibraryType.DefaultPlaylist)
            {

                SuggestionSongs.Clear();
                if (SearchText != null && SearchText != "" && SearchBoxPopup != null)
                {
                    RadioSuggestionsGridVisibility = Visibility.Collapsed;
                    RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                    NoRecentSearchGridVisibility = Visibility.Collapsed;
                    NoSearchResultsGridVisibility = Visibility.Collapsed;
                    PlaylistSuggestionsGridVisibility = Visibility.Visible;
                    PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
                    IsSearchProgressVisible = true;
                    // Runs on the UI thread over the whole library. A title matches if it contains
                    // the text anywhere, ignoring case, so "love" matches "Lovely Day".
                    foreach (var item in PlaylistController.AllSongsPlaylistItems)
                    {
                        if (item.Title.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            SuggestionSongs.Add(item);
                        }
                    }
                    IsSearchProgressVisible = false;
                    if (SuggestionSongs.Count == 0)
                    {
                        NoSearchResultsGridVisibility = Visibility.Visible;
                    }
                }
                else if (SearchText == null || (SearchBoxPopup != null && SearchText == ""))
                {
                    if (PlaylistSearchHistoryCollection.Count == 0)
                    {
                        NoRecentSearchGridVisibility = Visibility.Visible;
                        RadioSuggestionsGridVisibility = Visibility.Collapsed;
                        RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                        NoSearchResultsGridVisibility = Visibility.Collapsed;
                        PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                        PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
                        PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
                        RadioSuggestionsGridVisibility = Visibility.Collapsed;
                        NoSearchResultsGridVisibility = Visibility.Collapsed;
                        NoRecentSearchGridVisibility = Visibility.Collapsed;
                        PlaylistSuggestionsHistoryVisibility = Visibility.Visible;
                    }
                }
            }

        }

        public bool IsMiniMode
        {
            get { return (bool)GetValue(IsMiniModeProperty); }
            set { SetValue(IsMiniModeProperty, value); }
        }
        public static readonly DependencyProperty IsMiniModeProperty =
            DependencyProperty.Register("IsMiniMode", typeof(bool), typeof(BoomPlayer), new PropertyMetadata(false, OnIsMiniModeChanged));

        static void OnIsMiniModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BoomPlayer)?.OnIsMiniModeChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Entering mini mode also closes the radio control. Both modes switch MainGrid's visual
        /// state with transitions.
        /// </summary>
        void OnIsMiniModeChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                IsRadioControlOpen = false;
                VisualStateManager.GoToElementState(MainGrid, "MiniModeVisualState", true);
            }
            else
            {
                VisualStateManager.GoToElementState(MainGrid, "NormalModeVisualState", true);
            }
        }

        public string SearchText
        {
            get => _SearchText;
            // The search and the change notification run on every assignment, including one with
            // an unchanged value, which OnSelectedSearchTypeItemChanged relies on.
            set
            {
                if (_SearchText != value)
                {
                    _SearchText = value;
                }
                SearchTextChanged();
                OnPropertyChanged(nameof(SearchText));
            }
        }

        public bool PlaylistPopupStaysOpen
        {
            get => _playlistPopupStaysOpen;
            set
            {
                _playlistPopupStaysOpen = value;
                OnPropertyChanged(nameof(PlaylistPopupStaysOpen));
            }
        }

        public bool IsPlaylistPopupOpen
        {
            get => _isPlaylistPopupOpen;
            set
            {
                _isPlaylistPopupOpen = value;
                OnPropertyChanged(nameof(IsPlaylistPopupOpen));
            }
        }

        public bool IsSearchPopupOpen
        {
            get => (bool)GetValue(IsSearchPopupOpenProperty);
            set => SetValue(IsSearchPopupOpenProperty, value);
        }
        public static readonly DependencyProperty IsSearchPopupOpenProperty =
            DependencyProperty.Register("IsSearchPopupOpen", typeof(bool), typeof(BoomPlayer), new PropertyMetadata(false));

        /// <summary>
        /// Spinner for the player area. It is set by the buffering events, a media failure,
        /// starting a station and resuming one in ToggleRadioPlayer.
        /// </summary>
        public bool IsProgressVisible
        {
            get => _isProgressVisible;
            set
            {
                _isProgressVisible = value;
                OnPropertyChanged(nameof(IsProgressVisible));
            }
        }

        public bool IsSearchProgressVisible
        {
            get => _isSearchProgressVisible;
            set
            {
                _isSearchProgressVisible = value;
                OnPropertyChanged(nameof(IsSearchProgressVisible));
            }
        }

        /// <summary>
        /// Prompt shown in place of radio search results while no user is logged in.
        /// </summary>
        public bool IsJoinBoomVisible
        {
            get => _isJoinBoomVisible;
            set
            {
                _isJoinBoomVisible = value;
                OnPropertyChanged(nameof(IsJoinBoomVisible));
            }
        }
        #endregion

        #region AddFiles

        public int FilesAddedCount
        {
            get => filesAddedCount;
            set
            {
                filesAddedCount = value;
                OnPropertyChanged(nameof(FilesAddedCount));
            }
        }

        public int TotalFilesCount
        {
            get
            {
                return totalFilesCount;
            }
            set
            {
                totalFilesCount = value;
                OnPropertyChanged(nameof(TotalFilesCount));
            }
        }

        /// <summary>
        /// None whenever the player area is hidden, even with a station selected. Otherwise Radio
        /// while the radio view is open, else Music.
        /// </summary>
        public MediaPlayerType CurrentlyPlayingMediaType
        {
            get
            {
                if (PlayerGrid.Visibility == Visibility.Visible)
                {
                    if (Settings.Default.Radio.IsRadioPlayerOpen)
                    {
                        return MediaPlayerType.Radio;
                    }
                    return MediaPlayerType.Music;
                }
                return MediaPlayerType.None;
            }
        }

        private void JoinBoom(object obj)
        {
        }
        #endregion


        /// <summary>
        /// Escape drops keyboard focus and closes the popup. Other keys do nothing here.
        /// </summary>
        private void SearchTextbox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Keyboard.ClearFocus();
                IsSearchPopupOpen = false;
                return;
            }
        }
        #region UpNextPlaylist

        /// <summary>
        /// Fills the Up Next collection from its stored table.
        /// </summary>
        public void UpdateUpNextPlaylist()
        {
            PlaylistApp.Data.UpNextPlaylistDataAccess.Instance.LoadUpNextPlaylist(UpNextPlaylist);
        }
        /// <summary>
        /// Files dropped on the placeholder are also queued, and playback starts if nothing is
        /// showing.
        /// </summary>
        private async void PlaceHolderGrid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data != null)
            {
                await DragAndDropToAllSongs(sender, e, true);
            }
        }

        /// <summary>
        /// The worker walks the dropped paths. Folders are searched recursively for supported
        /// extensions, and single files are kept only if supported. Each kept file goes to the
        /// library through PlaylistController.AddFile, and a failed add sets the dialog flag but
        /// the loop carries on. Afterwards the library is sorted and FileLoaded is raised. With
        /// AddToUpNext, the newly added songs are also queued. A drop that carries no files returns
        /// null, so nothing is sorted and only the dialog appears.
        /// </summary>
        public async Task DragAndDropToAllSongs(object sender, DragEventArgs e, bool AddToUpNext = false)
        {
            bool ShowDialog = false;
            // Get all files. The drop's data can only be read while the drop event runs, so it is
            // read here, not in the task.
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            Task<string[]> task = Task.Run(async () =>
            {
                if (files == null)
                {
                    ShowDialog = true;
                    return null;
                }

                // Counts top-level dropped items only, so one folder holding 12 songs plus one
                // loose file counts as 2.
                TotalFilesCount = files.Length;
                foreach (var filename in files)
                {
                    if ((File.GetAttributes(filename) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        var fileList = Directory.EnumerateFiles(filename, "*.*", SearchOption.AllDirectories)
                          .Where(f => IsSupportedAudioFile(f));
                        foreach (var file in fileList)
                        {
                            try
                            {
                                await PlaylistController.AddFile(file);
                            }
                            catch (Exception)
                            {
                                ShowDialog = true;
                            }
                        }
                    }

                    else if (IsSupportedAudioFile(filename))
                    {
                        try
                        {
                            await PlaylistController.AddFile(filename);
                        }
                        catch (Exception)
                        {
                            ShowDialog = true;
                        }

                    }

                }
                return files;
            });


            // The loading overlay stays up until the worker finishes or fails.
            DBLoadingGrid.Visibility = Visibility.Visible;
            // A folder that can't be read, or a path gone since the drop, fails the whole task;
            // that shows the dialog too.
            string[] droppedFiles = null;
            try { droppedFiles = await task; } catch (Exception) { ShowDialog = true; }
            if (droppedFiles != null)
            {

                PlaylistController.SortPlaylist(PlaylistController.UniquePlaylistItems);

                if (AddToUpNext)
                {
                    // FilesAddedCount was filled while the files were added. Zero makes
                    // PlayAndAddSongToUpNext return at once.
                    PlayAndAddSongToUpNext(FilesAddedCount);
                    // With the player area hidden, playback starts from the queue.
                    if (PlayerGrid.Visibility == Visibility.Collapsed)
                    {
                        PlayNext();
                    }
                }
                FileLoaded?.Invoke(sender, null);
                ShowIsCorrupt = true;
            }
            DBLoadingGrid.Visibility = Visibility.Collapsed;
            if (ShowDialog)
            {
                new Dialogs.DialogBox(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary, "").ShowDialog();
                ShowDialog = false;
            }

            task?.Dispose();
            // Both counters are reset whether or not anything was added.
            TotalFilesCount = 0;
            FilesAddedCount = 0;
        }

        /// <summary>
        /// The extension is lower-cased first, so "Song.MP3" passes, while a name with no extension
        /// gives "" and fails. The nine extensions match the picker filter in AddNewButton_Click
        /// and include the video containers .mp4, .mov and .avi.
        /// </summary>
        private static bool IsSupportedAudioFile(string file)
        {
            var ext = Path.GetExtension(file).ToLower();
            return ext == ".mp3" || ext == ".m4a" || ext == ".flac" || ext == ".aac" || ext == ".wav" || ext == ".mp4" || ext == ".wma" || ext == ".mov" || ext == ".avi";
        }

        /// <summary>
        /// Returns the path of a missing file for Manual calls, and null in every other case.
        /// Picking the song that is already current without loop only flips IsPlayerPlaying, so the
        /// call acts as play/pause. Otherwise it marks the old song as stopped, leaves radio mode,
        /// plays the item, updates and stores its play statistics, and saves it as the launch
        /// selection while clearing the saved station.
        /// </summary>
        public async Task<string> PlayAudioFile(PlaylistApp.PlaylistModel playlistItem, bool canPlay = true, bool repeat = false, bool loop = false, bool resetPosition = false)
        {
            // Only Manual calls check that the file exists. Other calls go on and hand the path to
            // the player.
            if (!File.Exists(playlistItem.Source) && LoadSongCallType == LoadSongFuncCallType.Manual)
            {
                return playlistItem.Source;
            }
            Settings.Default.Player.IsPlayPauseButtonEnabled = true;
            // loop = true forces a restart even for the current song. Repeat One and the queue
            // handlers use this to replay it.
            if (CheckifResumeOrPauseSong(playlistItem, loop))
            {
                Settings.Default.Player.IsPlayerPlaying = !Settings.Default.Player.IsPlayerPlaying;
                return null;
            }
            ResetPreviouslyPlayingSong();

            FilePath = playlistItem.Source;
            Settings.Default.Radio.IsRadioPlayerOpen = false;
            Settings.Default.Radio.IsRadioPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
            IsProgressVisible = false;


            // Sets NoUpcomingSongs from the queue counts. PlayNext has already removed this song's
            // queue entry by the time this runs.
            CheckUpcomingSong();
            // FilePath is the item's Source. A null Source hides the player and resets it instead
            // of playing.
            if (FilePath != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    PlayerGrid.Visibility = Visibility.Visible;
                });
                // Play sets CurrentlyPlayingMedia before awaiting, so a later call for the same
                // song is treated as a play/pause toggle.
                await Play(playlistItem);

                playlistItem.CurrentlyPlaying = true;
                playlistItem.IsNextFrom = false;
                // Play count and last-played time are updated in memory, then stored with the
                // playing flags.
                playlistItem.PlayCount += 1;
                playlistItem.LastPlayedTime = DateTime.Now;
                Settings.Default.Player.IsPlayerPlaying = true;
                Settings.Default.Player.IsMediaPlaying = true;
                PlaylistApp.Data.PlaylistDataAccess.UpdatePlayingSongValuesInPlaylist(playlistItem);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    PlayerGrid.Visibility = Visibility.Collapsed;
                });
                _audioPlayer.ResetModernPlayer();
            }
            // The slot before the current one becomes the previous song. Index 3 gives 2, and
            // index 0 or no index gives -1, which PlayPrev treats as a wrap to the last song under
            // Repeat All and as no previous song otherwise.
            if (selectedSongIndex > -1)
            {
                Settings.Default.Player.PreviousSongIndex = selectedSongIndex - 1;
            }
            else
            {
                Settings.Default.Player.PreviousSongIndex = -1;
            }
            // LoadOnLaunch resumes this song from these values. The saved station fields are
            // cleared so that launch does not pick the station instead.
            Settings.Default.PlayerData.SelectedSongId = playlistItem.Id;
            Settings.Default.PlayerData.SelectedSongLocation = playlistItem.Source;
            Settings.Default.PlayerData.SelectedSongPlaylistContainer = playlistItem.PlaylistContainer;
            Settings.Default.Radio.IsRadioSelected = false;
            Settings.Default.PlayerData.SelectedRadioTitle = null;
            Settings.Default.PlayerData.SelectedRadioDescription = null;
            Settings.Default.PlayerData.SelectedRadioURL = null;
            Settings.Default.PlayerData.SelectedRadioImageURL = null;
            Settings.Default.PlayerData.SelectedRadioPermalink = null;
            Settings.Default.Playlist.IsPlaylistSelected = true;
            // A station still marked as playing is reset, and selectedRadio is cleared so the
            // buffering events stop touching it.
            ResetPreviouslyPlayingRadio();
            radioHelper.selectedRadio = null;
            return null;
        }
        private bool CheckifResumeOrPauseSong(PlaylistApp.PlaylistModel playlistItem, bool loop)
        {
            // A null current song never matches. loop = true forces false, so the song restarts.
            if (CurrentlyPlayingMedia != null && CurrentlyPlayingMedia.Id == playlistItem.Id && !loop)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the selected station, and its favourites copy if it is a favourite, as not playing
        /// and loaded. It does nothing when no station is selected.
        /// </summary>
        private void ResetPreviouslyPlayingRadio()
        {
            if (radioHelper.selectedRadio != null)
            {
                radioHelper.selectedRadio.CurrentlyPlaying = false;
                radioHelper.selectedRadio.IsLoaded = true;
                if (radioHelper.selectedRadio.FavouriteStatus)
                {
                    RadioContent selectedItem = radioHelper.FavouritesRadios.Where(radio => radio.Permalink == radioHelper.selectedRadio.Permalink).First();
                    selectedItem.CurrentlyPlaying = false;
                    selectedItem.IsLoaded = true;
                }
            }
        }

        /// <summary>
        /// Clears the playing mark of the outgoing song both in memory and in storage.
        /// </summary>
        private void ResetPreviouslyPlayingSong()
        {
            if (CurrentlyPlayingMedia != null)
            {
                CurrentlyPlayingMedia.CurrentlyPlaying = false;
                PlaylistApp.Data.PlaylistDataAccess.UpdateCurrentlyPlayingValueInPlaylist(CurrentlyPlayingMedia);
            }
        }
        private void CheckUpcomingSong()
        {
            // NoUpcomingSongs is true only when both Up Next and Next From are empty.
            if (UpNextPlaylist.Count == 0 && NextFromPlaylist.Count == 0)
            {
                Settings.Default.Playlist.NoUpcomingSongs = true;
            }
            else
            {
                Settings.Default.Playlist.NoUpcomingSongs = false;
            }
        }
        #endregion

        #region RadioPlayer
        /// <summary>
        /// Switches to a station. The logo is downloaded synchronously, and an empty SmallLogo
        /// gives an empty image; any download exception propagates before the player or the queues
        /// change. The station is saved to settings for launch and the song selection is cleared.
        /// The spinner shows and play/pause stays disabled until BufferingEnded. Stored Up Next
        /// rows are rewritten from the collection and the stored IsNextFrom flags are cleared, but
        /// the in-memory queues keep their entries.
        /// </summary>
        public void HandleRadioStreamOpen(RadioContent radio, string url, bool Play = true)
        {
            Settings.Default.Player.PreviousSongIndex = -1;
            Settings.Default.Playlist.PlaylistSelectedIndex = -1;
            byte[] imageByte;
            using (WebClient webClient = new WebClient())
            {
                imageByte = string.IsNullOrEmpty(radio.SmallLogo) ? Array.Empty<byte>() : webClient.DownloadData(radio.SmallLogo);
            }
            PlayerGrid.Visibility = Visibility.Visible;

            // Id -1 keeps this item from matching any library song in CheckifResumeOrPauseSong or
            // in PlayNext's Id comparisons.
            var tempfile = new PlaylistApp.PlaylistModel
            {
                Id = -1,
                Title = radio.Name,
                Artist = radio.Description,
                Album = radio.Description,
                Description = radio.Description,
                Source = url,
                AlbumArt = imageByte
            };
            ResetPreviouslyPlayingSong();
            CurrentlyPlayingMedia = tempfile;
            Settings.Default.Playlist.IsPlaylistSelected = false;
            Settings.Default.PlayerData.SelectedSongId = -1;
            Settings.Default.PlayerData.SelectedSongLocation = null;
            Settings.Default.PlayerData.SelectedSongPlaylistContainer = null;
            Settings.Default.Radio.IsRadioSelected = true;
            Settings.Default.PlayerData.SelectedRadioTitle = tempfile.Title;
            Settings.Default.PlayerData.SelectedRadioDescription = tempfile.Artist;
            Settings.Default.PlayerData.SelectedRadioURL = tempfile.Source;
            Settings.Default.PlayerData.SelectedRadioImageURL = radio.SmallLogo;
            Settings.Default.PlayerData.SelectedRadioPermalink = radio.Permalink;
            IsProgressVisible = true;
            Settings.Default.Player.IsPlayPauseButtonEnabled = false;
            _audioPlayer.Stream(tempfile, true);
            Settings.Default.Radio.IsRadioPlaying = true;
            ResetAndReloadUpNextPlaylist();
            PlaylistApp.Data.PlaylistDataAccess.ResetIsNextFromStatus();
            Settings.Default.Radio.IsRadioPlayerOpen = true;
            Settings.Default.Playlist.NoUpcomingSongs = true;
            FilePath = url;
        }

        /// <summary>
        /// Pause keeps the stream's position, so ToggleRadioPlayer can later resume with Play
        /// instead of streaming again. Both Pause and Stop clear the radio and media flags and
        /// leave play/pause enabled.
        /// </summary>
        public void PauseRadio()
        {
            _audioPlayer.Pause();
            Settings.Default.Radio.IsRadioPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
            Settings.Default.Player.IsPlayPauseButtonEnabled = true;
        }
        public void StopRadio()
        {
            _audioPlayer.Stop();
            Settings.Default.Radio.IsRadioPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
            Settings.Default.Player.IsPlayPauseButtonEnabled = true;

        }
        /// <summary>
        /// Resumes whatever source the player holds and marks radio mode as open and playing, with
        /// no upcoming songs.
        /// </summary>
        public void PlayRadio()
        {
            _audioPlayer.Play();
            Settings.Default.Player.IsPlayPauseButtonEnabled = true;
            Settings.Default.Radio.IsRadioPlayerOpen = true;
            Settings.Default.Playlist.NoUpcomingSongs = true;
            Settings.Default.Radio.IsRadioPlaying = true;
            Settings.Default.Player.IsMediaPlaying = true;
        }
        #endregion

        #region BoomPlayer

        /// <summary>
        /// Pauses the player without touching any settings flag.
        /// </summary>
        public void PauseMPlayer()
        {
            _audioPlayer.Pause();

        }

        /// <summary>
        /// Clicking the empty grid opens the same file picker as the add button.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddNewButton_Click(sender, null);
        }

        private void AddNewButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog { Multiselect = true };
            openFileDialog.Filter = "Audio files (*.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi)| *.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi";
            // The result is true only when files were confirmed. Cancelling adds nothing.
            if (openFileDialog.ShowDialog().Value)
            {
                AddFiles(openFileDialog.FileNames, true);
            }
        }

        /// <summary>
        /// If no name is supported, nothing happens and the current player is kept. Otherwise
        /// ClearPlayer empties the queues and the current song first, so only the new files get
        /// queued. The playing flag is set right away while AddFiles continues asynchronously.
        /// </summary>
        public void AddFilesAndPlay(string[] FileNames)
        {
            IEnumerable<string> filteredList;
            filteredList = FileNames.Where(x => IsSupportedAudioFile(x));
            if (filteredList.Any())
            {
                ClearPlayer();
                AddFiles(filteredList.ToArray(), true);
                Settings.Default.Player.IsPlayerPlaying = true;
            }

        }

        /// <summary>
        /// Async void. Each name goes to AddFile as given, with no folder walk and no extension
        /// check here. A failed add sets the dialog flag and the loop goes on. Afterwards the
        /// library is sorted, and with AddToUpNext the new songs are queued and playback starts if
        /// the player area is hidden.
        /// </summary>
        public async void AddFiles(string[] FileNames, bool AddToUpNext = false)
        {
            bool ShowDialog = false;
            Task<bool> task = Task.Run(async () =>
            {
                TotalFilesCount = FileNames.Length;
                foreach (var file in FileNames)
                {
                    try
                    {
                        await PlaylistController.AddFile(file);
                    }
                    catch (Exception)
                    {
                        ShowDialog = true;
                    }

                }
                FileNames = null;
                return true;
            });

            DBLoadingGrid.Visibility = Visibility.Visible;
            await task;
            PlaylistController.SortPlaylist(PlaylistController.UniquePlaylistItems);
            if (AddToUpNext)
            {
                PlayAndAddSongToUpNext(FilesAddedCount);
                if (PlayerGrid.Visibility == Visibility.Collapsed)
                {
                    PlayNext();
                }
            }
            ShowIsCorrupt = true;
            DBLoadingGrid.Visibility = Visibility.Collapsed;
            if (ShowDialog)
            {
                new Dialogs.DialogBox(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary, "").ShowDialog();
                ShowDialog = false;
            }
            task?.Dispose();
            TotalFilesCount = 0;
            FilesAddedCount = 0;
        }
        /// <summary>
        /// Marks the call as Manual, applies the play state and records whether media is playing
        /// and whether it is radio or a song.
        /// </summary>
        private void PlayPauseButton_Click(object sender, RoutedEventArgs e)
        {
            LoadSongCallType = LoadSongFuncCallType.Manual;
            TogglePlayer();
            _analyticsLogger.RecordEvent(LogConstant.Event.Player, new Dictionary<string, object>
            {
                [LogConstant.Property.PlayerPlaying] = Settings.Default.Player.IsPlayerPlaying,
                [LogConstant.Property.Playing] = Settings.Default.Radio.IsRadioPlaying ? LogConstant.Property.Radio : LogConstant.Property.Media,
            });
        }

        /// <summary>
        /// Acts on the current value of IsPlayerPlaying rather than flipping it: true plays, false
        /// pauses. The flag must already hold the wanted state when this runs. Nothing happens
        /// without a current item.
        /// </summary>
        public void TogglePlayer()
        {
            if (_audioPlayer == null || CurrentlyPlayingMedia == null)
            {
                return;
            }
            if (Settings.Default.Player.IsPlayerPlaying)
            {
                _audioPlayer.Play();
                CurrentlyPlayingMedia.CurrentlyPlaying = true;
                Settings.Default.Player.IsMediaPlaying = true;
            }
            else
            {
                _audioPlayer.Pause();
                CurrentlyPlayingMedia.CurrentlyPlaying = false;
                Settings.Default.Player.IsMediaPlaying = false;
            }
            PlaylistApp.Data.PlaylistDataAccess.UpdateCurrentlyPlayingValueInPlaylist(CurrentlyPlayingMedia);
            // Mirrors the state onto the matching row of the list the song was chosen from, found
            // by Id and container, since that row can be a different object from
            // CurrentlyPlayingMedia. A type string that matches none of these five literals leaves
            // every list unchanged.
            if (Settings.Default.Playlist.IsPlaylistSelected && CurrentlyPlayingMedia != null)
            {
                if (Settings.Default.PlayerData.SelectedPlaylistType == "AllSongsPlaylistViewModel")
                {
                    var index = PlaylistController.UniquePlaylistItems.IndexOf(PlaylistController.UniquePlaylistItems.Where(item => item.Id == CurrentlyPlayingMedia.Id && item.PlaylistContainer == CurrentlyPlayingMedia.PlaylistContainer).FirstOrDefault());
                    if (index > -1)
                    {
                        PlaylistController.UniquePlaylistItems[index].CurrentlyPlaying = Settings.Default.Player.IsPlayerPlaying;
                    }
                }
                else if (Settings.Default.PlayerData.SelectedPlaylistType == "UserPlaylistViewModel")
                {
                    var index = PlaylistController.UserPlaylistItems.IndexOf(PlaylistController.UserPlaylistItems.Where(item => item.Id == CurrentlyPlayingMedia.Id && item.PlaylistContainer == CurrentlyPlayingMedia.PlaylistContainer).FirstOrDefault());
                    if (index > -1)
                    {
                        PlaylistController.UserPlaylistItems[index].CurrentlyPlaying = Settings.Default.Player.IsPlayerPlaying;
                    }
                }
                else if (Settings.Default.PlayerData.SelectedPlaylistType == "MostPlayedPlaylist")
                {
                    var index = PlaylistApp.MostPlayedPlaylist.Instance.PlaylistItems.IndexOf(PlaylistApp.MostPlayedPlaylist.Instance.PlaylistItems.Where(item => item.Id == CurrentlyPlayingMedia.Id && item.PlaylistContainer == CurrentlyPlayingMedia.PlaylistContainer).FirstOrDefault());
                    if (index > -1)
                    {
                        PlaylistApp.MostPlayedPlaylist.Instance.PlaylistItems[index].CurrentlyPlaying = Settings.Default.Player.IsPlayerPlaying;
                    }
                }
                else if (Settings.Default.PlayerData.SelectedPlaylistType == "RecentlyAddedPlaylist")
                {
                    var index = PlaylistApp.RecentlyAddedPlaylist.Instance.PlaylistItems.IndexOf(PlaylistApp.RecentlyAddedPlaylist.Instance.PlaylistItems.Where(item => item.Id == CurrentlyPlayingMedia.Id && item.PlaylistContainer == CurrentlyPlayingMedia.PlaylistContainer).FirstOrDefault());
                    if (index > -1)
                    {
                        PlaylistApp.RecentlyAddedPlaylist.Instance.PlaylistItems[index].CurrentlyPlaying = Settings.Default.Player.IsPlayerPlaying;
                    }
                }
                else if (Settings.Default.PlayerData.SelectedPlaylistType == "RecentlyPlayedPlaylist")
                {
                    var index = PlaylistApp.RecentlyPlayedPlaylist.Instance.PlaylistItems.IndexOf(PlaylistApp.RecentlyPlayedPlaylist.Instance.PlaylistItems.Where(item => item.Id == CurrentlyPlayingMedia.Id && item.PlaylistContainer == CurrentlyPlayingMedia.PlaylistContainer).FirstOrDefault());
                    if (index > -1)
                    {
                        PlaylistApp.RecentlyPlayedPlaylist.Instance.PlaylistItems[index].CurrentlyPlaying = Settings.Default.Player.IsPlayerPlaying;
                    }
                }
            }
        }


        /// <summary>
        /// Seeks only while the pointer is over the slider. ShowPlayerTimes sets Value on every
        /// position update, and without this check each of those updates would seek. Values are in
        /// milliseconds.
        /// </summary>
        private void ProgressSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((sender as Controls.ExtendedSlider).IsMouseOver)
            {
                _audioPlayer.Seek(e.NewValue);
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            PlayNext();
        }

        /// <summary>
        /// Order of choice: a lone song under Repeat All with both queues empty is replayed. Repeat
        /// One replays the current song. Otherwise the head of Up Next plays, then the head of Next
        /// From. With both queues empty, Repeat All refills Next From from the whole playlist and
        /// calls itself again, and any other mode resets the player. A missing file shows a dialog
        /// and then calls PlayNext again to skip it.
        /// </summary>
        public async void PlayNext(bool PlayNow = true, bool ResetPosition = false, bool PlayingSongDeleted = false)
        {
            LoadSongCallType = LoadSongFuncCallType.Manual;
            // Manual makes PlayAudioFile report missing files instead of passing them to the
            // player.
            if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.All && CurrentlyPlayingPlaylist.Count == 1 && NextFromPlaylist.Count == 0 && UpNextPlaylist.Count == 0)
            {
                var tempForPlayAudio = await PlayAudioFile(CurrentlyPlayingPlaylist[0], PlayNow, true, true, ResetPosition);
                if (tempForPlayAudio != null)
                {
                    new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                }
                return;
            }
            if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.One && CurrentlyPlayingPlaylist.Count != 0)
            {
                PlaylistApp.PlaylistModel selectedSong;
                
                // When the playing song was deleted, the head of Next From is used, or the
                // playlist's first song when that queue is empty.
                if (PlayingSongDeleted)
                {
                    if (NextFromPlaylist.Count > 0)
                    {
                        selectedSong = NextFromPlaylist[0];
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NextFromPlaylist.RemoveAt(0);
                        });
                    }
                    else
                    {
                        selectedSong = CurrentlyPlayingPlaylist[0];
                    }
                }
                else
                {
                    selectedSong = CurrentlyPlayingMedia;
                    // With no current song, Repeat One takes the head of Up Next, then the head of
                    // Next From.
                    if (selectedSong == null)
                    {
                        if (UpNextPlaylist.Count != 0)
                        {
                            selectedSong = UpNextPlaylist[0];
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                UpNextPlaylist.RemoveAt(0);
                            });
                        }
                        else if (NextFromPlaylist.Count != 0)
                        {
                            selectedSong = NextFromPlaylist[0];

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                NextFromPlaylist.RemoveAt(0);
                            });
                        }
                    }
                }
                var tempForPlayAudio = await PlayAudioFile(selectedSong, PlayNow, true, true, ResetPosition);
                if (tempForPlayAudio != null)
                {
                    new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                }
            }

            else if (UpNextPlaylist.Count > 0)
            {
                var temp = UpNextPlaylist[0];
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UpNextPlaylist.RemoveAt(0);
                });
                // The stored Up Next table is rewritten right after the head is removed, so a
                // restart does not replay it.
                ResetAndReloadUpNextPlaylist();
                // Up Next holds copies, so the library row is found by Id. SingleOrDefault throws
                // if two rows share an Id. A null result means the song has left the library, and
                // the next entry is tried.
                var selectedSong = PlaylistController.AllSongsPlaylistItems.Where(s => s.Id == temp.Id).SingleOrDefault();
                if (selectedSong == null)
                {
                    PlayNext();
                    return;
                }
                if (CurrentlyPlayingMedia != null && selectedSong.Id == CurrentlyPlayingMedia.Id)
                {
                    var tempForPlayAudio = await PlayAudioFile(selectedSong, PlayNow, true, true, ResetPosition);
                    if (tempForPlayAudio != null)
                    {
                        new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                        PlayNext();
                    }
                }
                else
                {
                    var tempForPlayAudio = await PlayAudioFile(selectedSong, PlayNow, false, false, ResetPosition);
                    if (tempForPlayAudio != null)
                    {
                        new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                        PlayNext();
                    }
                }
            }
            else if (NextFromPlaylist.Count > 0)
            {
                var temp = NextFromPlaylist[0];
                Application.Current.Dispatcher.Invoke(() =>
                {
                    NextFromPlaylist.RemoveAt(0);
                });
                var selectedSong = temp;

                // Same file as the current one: loop = true restarts it instead of toggling pause.
                if (CurrentlyPlayingMedia != null && selectedSong.Source == CurrentlyPlayingMedia.Source)
                {
                    var tempForPlayAudio = await PlayAudioFile(selectedSong, PlayNow, true, true, ResetPosition);
                    if (tempForPlayAudio != null)
                    {
                        new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                        PlayNext();
                    }
                }
                else
                {
                    // Advances the index and wraps it. In a playlist of 4, index 2 becomes 3 and
                    // index 3 becomes 0.
                    if (selectedSongIndex < CurrentlyPlayingPlaylist.Count - 1)
                    {
                        selectedSongIndex = selectedSongIndex + 1;
                    }
                    else
                    {
                        selectedSongIndex = 0;
                    }
                    var tempForPlayAudio = await PlayAudioFile(selectedSong, PlayNow, false, false, ResetPosition);
                    if (tempForPlayAudio != null)
                    {
                        new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                        PlayNext();
                    }
                }
            }
            else
            {
                // Reset before the refill, so the check below sees -1 unless other code changes it
                // during the await, and playback then starts from the refilled queue.
                selectedSongIndex = -1;
                if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.All && UpNextPlaylist.Count == 0 && NextFromPlaylist.Count == 0 && CurrentlyPlayingPlaylist.Count != 0)
                {
                    await AddToNextFromList(CurrentlyPlayingPlaylist, -1);
                    ShuffleNextFrom();
                    if (selectedSongIndex == -1)
                    {
                        PlayNext();
                    }
                    UpdateNextFromPlaylistDatabase();
                }
                else
                {
                    // IsDeleted = false keeps CurrentlyPlayingPlaylist and the song's containers,
                    // but hides the player and empties both queues.
                    ResetCurrentPlayingSong("", false);
                }
            }
        }

        /// <summary>
        /// The current item is set before the player call is awaited.
        /// </summary>
        private async Task Play(PlaylistApp.PlaylistModel selectedSong)
        {
            CurrentlyPlayingMedia = selectedSong;
            await _audioPlayer.Play(selectedSong.Source);
        }

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            PlayPrev();
        }

        /// <summary>
        /// Repeat One, or Repeat All with a one-song list, replays the current song. Repeat All
        /// otherwise plays PreviousSongIndex and wraps -1 to the last index: in a list of 5 that
        /// gives 4. With repeat off, it steps back only when PreviousSongIndex is above -1. Each
        /// step moves the index back one, since PlayAudioFile stores index - 1: from 3 it plays 2
        /// and saves 1. Next From is then rebuilt from the items after the new index.
        /// </summary>
        public async void PlayPrev()
        {
            LoadSongCallType = LoadSongFuncCallType.Manual;
            if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.One)
            {
                // A non-null result means the file is missing, and PlayNext moves on.
                var tempForPlayAudio = await PlayAudioFile(CurrentlyPlayingMedia, true, true, true);
                if (tempForPlayAudio != null)
                {
                    PlayNext();
                }
                return;
            }
            if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.All)
            {
                if (CurrentlyPlayingPlaylist.Count == 1)
                {
                    var tempForPlayAudio = await PlayAudioFile(CurrentlyPlayingMedia, true, true, true);
                    if (tempForPlayAudio != null)
                    {
                        PlayNext();
                    }
                    return;
                }
                else if (CurrentlyPlayingPlaylist.Count > 0)
                {

                    if (Settings.Default.Player.PreviousSongIndex == -1)
                    {
                        Settings.Default.Player.PreviousSongIndex = CurrentlyPlayingPlaylist.IndexOf(CurrentlyPlayingPlaylist.Last());
                    }
                    selectedSongIndex = Settings.Default.Player.PreviousSongIndex;
                    await PlayAudioFile(CurrentlyPlayingPlaylist[Settings.Default.Player.PreviousSongIndex], true, true, true);
                }
            }
            else if (CurrentlyPlayingPlaylist.Count > 0 && Settings.Default.Player.PreviousSongIndex > -1)
            {
                selectedSongIndex = Settings.Default.Player.PreviousSongIndex;
                await PlayAudioFile(CurrentlyPlayingPlaylist[Settings.Default.Player.PreviousSongIndex], true);
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                NextFromPlaylist.Clear();
            });
            // Uses selectedSongIndex as PlayPrev left it, so with repeat off and nothing earlier,
            // the queue is rebuilt from the current position.
            await AddToNextFromList(CurrentlyPlayingPlaylist, selectedSongIndex);
            ShuffleNextFrom();
            UpdateNextFromPlaylistDatabase();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Shows the saved repeat mode: unchecked Off, checked All, indeterminate One.
        /// </summary>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            cb.IsChecked = Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.Off ? false : Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.All ? true : null;
        }

        /// <summary>
        /// The toggle has already changed the flag that TogglePlayer reads.
        /// </summary>
        private void PlayPauseButton_IsOnChanged(object sender, EventArgs e)
        {
            TogglePlayer();
        }

        /// <summary>
        /// Turning shuffle on replaces Next From with a shuffled copy of the whole playlist except
        /// the current song; Up Next is untouched. Turning it off rebuilds Next From in order from
        /// the items after the current song, or the whole list if that song is not found. Both
        /// paths read CurrentlyPlayingMedia's Id, so a current song is required. The result is
        /// stored afterwards.
        /// </summary>
        private async void ShuffleBtn_IsOnChanged(object sender, EventArgs e)
        {
            if (Settings.Default.Player.IsShuffleOn)
            {
                NextFromPlaylist = await new ObservableCollection<PlaylistApp.PlaylistModel>(CurrentlyPlayingPlaylist.Where(i => !(i.Id == CurrentlyPlayingMedia.Id))).ShuffleAsync();
                UpdateNextFromPlaylistDatabase();
            }
            else
            {
                if (CurrentlyPlayingPlaylist.Count > 0)
                {
                    var currentItem = CurrentlyPlayingPlaylist.Where(i => i.Id == CurrentlyPlayingMedia.Id).FirstOrDefault();
                    var index = CurrentlyPlayingPlaylist.IndexOf(currentItem);
                    NextFromPlaylist.Clear();
                    await AddToNextFromList(CurrentlyPlayingPlaylist, index);
                    UpdateNextFromPlaylistDatabase();
                }
            }
        }

        #endregion

        #region OnClickForSearchAndPlaylistItem
        /// <summary>
        /// Lets the popup close on focus loss. The text is cleared only once the popup is already
        /// closed, and SearchTextChanged then returns early because the text is empty.
        /// </summary>
        private void SearchTextbox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SearchPopupStaysOpen = false;
            if (!IsSearchPopupOpen)
            {
                SearchText = "";
            }
        }

        private void SearchTextbox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        /// <summary>
        /// Each click steps the repeat mode Off, All, One as the three-state box goes unchecked,
        /// checked, indeterminate. The queue then changes only when the current index is the
        /// playlist's last, which also holds for index -1 with an empty playlist. Repeat Off
        /// empties Next From. Repeat All appends the whole playlist after what is queued.
        /// </summary>
        private async void Cb_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Player.RepeatMode = cb.IsChecked == false ? Foundation.Core.RepeatMode.Off : cb.IsChecked == true ? Foundation.Core.RepeatMode.All : Foundation.Core.RepeatMode.One;
            // With six songs this holds only at index 5. Repeat One falls through both branches,
            // leaving the queue as it is, and still rewrites the stored flags.
            if (selectedSongIndex == (CurrentlyPlayingPlaylist.Count - 1))
            {
                if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.Off)
                {
                    NextFromPlaylist.Clear();
                }
                else if (Settings.Default.Player.RepeatMode == Foundation.Core.RepeatMode.All)
                {
                    await AddToNextFromList(CurrentlyPlayingPlaylist, -1);
                }
                UpdateNextFromPlaylistDatabase();
            }
        }
        private void RadioPlayPauseButton_IsOnChanged(object sender, EventArgs e)
        {
            ToggleRadioPlayer();
        }

        private void RadioPlayPauseButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleRadioPlayer();
        }

        /// <summary>
        /// Like TogglePlayer, this acts on the current IsRadioPlaying value rather than flipping
        /// it. It does nothing unless the radio view is open. Any song-playing flag is cleared
        /// first.
        /// </summary>
        private void ToggleRadioPlayer()
        {
            if (_audioPlayer == null || !Settings.Default.Radio.IsRadioPlayerOpen)
            {
                return;
            }
            if (Settings.Default.Player.IsPlayerPlaying)
            {
                Settings.Default.Player.IsPlayerPlaying = false;
                Settings.Default.Player.IsMediaPlaying = false;
            }
            if (Settings.Default.Radio.IsRadioPlaying)
            {
                Settings.Default.Player.IsPlayPauseButtonEnabled = true;
                Settings.Default.Radio.IsRadioPlaying = true;
                Settings.Default.Player.IsMediaPlaying = true;
                // The station is marked as playing and loading, with the spinner on and play/pause
                // disabled, until buffering ends.
                if (radioHelper.selectedRadio != null && Settings.Default.Radio.IsRadioPlayerOpen)
                {
                    radioHelper.selectedRadio.IsLoaded = false;
                    radioHelper.selectedRadio.CurrentlyPlaying = true;
                    if (radioHelper.selectedRadio.FavouriteStatus)
                    {
                        RadioContent selectedItem = radioHelper.FavouritesRadios.Where(radio => radio.Permalink == radioHelper.selectedRadio.Permalink).First();
                        selectedItem.CurrentlyPlaying = true;
                        selectedItem.IsLoaded = false;
                    }
                    IsProgressVisible = true;
                    Settings.Default.Player.IsPlayPauseButtonEnabled = false;

                    // A non-zero position means the stream was paused mid-play. It resumes with
                    // Play and the loading state is cleared at once. At position zero the saved
                    // URL is streamed again.
                    if (_audioPlayer.PlayerData.CurrentPosition != default)
                    {
                        IsProgressVisible = false;
                        Settings.Default.Player.IsPlayPauseButtonEnabled = true;
                        radioHelper.selectedRadio.IsLoaded = true;
                        if (radioHelper.selectedRadio.FavouriteStatus)
                        {
                            RadioContent selectedItem = radioHelper.FavouritesRadios.Where(radio => radio.Permalink == radioHelper.selectedRadio.Permalink).First();
                            selectedItem.IsLoaded = true;
                        }
                        _audioPlayer.Play();
                        return;
                    }
                    _audioPlayer.Stream(Settings.Default.PlayerData.SelectedRadioURL);
                }
            }
            else
            {
                // The player pauses even when no station is selected, but the flags and station
                // marks change only when one is.
                _audioPlayer.Pause();
                if (radioHelper.selectedRadio != null && Settings.Default.Radio.IsRadioPlayerOpen)
                {
                    Settings.Default.Radio.IsRadioPlaying = false;
                    Settings.Default.Player.IsMediaPlaying = false;
                    radioHelper.selectedRadio.CurrentlyPlaying = false;
                    if (radioHelper.selectedRadio.FavouriteStatus)
                    {
                        RadioContent selectedItem = radioHelper.FavouritesRadios.Where(radio => radio.Permalink == radioHelper.selectedRadio.Permalink).FirstOrDefault();
                        selectedItem.CurrentlyPlaying = false;
                    }
                }
            }
        }
        /// <summary>
        /// Only a left-button double-click plays the result and adds its title to the search
        /// history.
        /// </summary>
        private void SearchPlaylistItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var item = (sender as PlaylistApp.PlaylistItem).PlaylistItemContent as PlaylistApp.PlaylistModel;
                PlaySearchSong(item);
                PlaylistApp.Data.PlaylistSearchHistoryDataAccess.Instance.AddPlaylistSearchHistory(item.Title, PlaylistSearchHistoryCollection);
            }
        }

        /// <summary>
        /// Clears the search and closes the popup. A song that belongs to user playlists plays
        /// within the first of them, and the saved type is set so launch restores that list. Any
        /// other song plays within the whole library.
        /// </summary>
        private void PlaySearchSong(PlaylistApp.PlaylistModel item)
        {
            LoadSongCallType = LoadSongFuncCallType.Manual;
            SearchText = "";
            SearchPopupStaysOpen = false;
            IsSearchPopupOpen = false;
            ObservableCollection<PlaylistApp.PlaylistModel> playList = new ObservableCollection<PlaylistApp.PlaylistModel>();
            if (!string.IsNullOrEmpty(item.PlaylistContainer))
            {
                // Container names are each followed by '$'; the first name is used, e.g.
                // "Road$Gym$" gives "Road".
                var NextFromcontainer = item.PlaylistContainer.Split('$')[0];
                playList = PlaylistController.LoadUserPlaylist(NextFromcontainer, playList);
                Settings.Default.PlayerData.SelectedUserPlaylistName = NextFromcontainer;
                Settings.Default.PlayerData.SelectedPlaylistType = "UserPlaylistViewModel";
            }
            else
            {
                Settings.Default.PlayerData.SelectedUserPlaylistName = "";
                Settings.Default.PlayerData.SelectedPlaylistType = "AllSongsPlaylistViewModel";
                playList = PlaylistController.UniquePlaylistItems;
            }
            // If the song is not in the chosen list, the index is -1, and PlayAndLoad then queues
            // the whole list as Next From.
            var playListIndex = playList.IndexOf(playList.Where(i => i.Id == item.Id).FirstOrDefault());
            PlayAndLoad(playList, item, playListIndex);
        }

        /// <summary>
        /// The play button does the same as a double-click, including the history entry.
        /// </summary>
        private void SearchPlaylistItem_PlayButtonClick(object sender, EventArgs e)
        {
            var item = (sender as PlaylistApp.PlaylistItem).PlaylistItemContent as PlaylistApp.PlaylistModel;
            PlaySearchSong(item);
            PlaylistApp.Data.PlaylistSearchHistoryDataAccess.Instance.AddPlaylistSearchHistory(item.Title, PlaylistSearchHistoryCollection);
        }

        private void UpNextItem_PlayButtonClick(object sender, EventArgs e)
        {
            var item = (sender as PlaylistApp.PlaylistItem).PlaylistItemContent as PlaylistApp.UpNextBoomPlaylistModel;
            PlayUpNextSong(item);
        }
        /// <summary>
        /// Up Next entries are copies holding the library row's Id, so they are matched back by Id,
        /// as PlayNext does; a song that is also in a user playlist has a row of its own there. The
        /// entry is removed from Up Next and the stored table is rewritten whether or not the song
        /// played.
        /// </summary>
        private async void PlayUpNextSong(PlaylistApp.UpNextBoomPlaylistModel item)
        {
            LoadSongCallType = LoadSongFuncCallType.Manual;
            var playlist = PlaylistController.AllSongsPlaylistItems;
            var selectedSong = playlist.Where(s => s.Id == item.Id).SingleOrDefault();
            string tempForPlayAudio = null;
            bool FileIsNull = false;
            // A song gone from the library shows the dialog without a path and moves on.
            if (selectedSong == null)
            {
                FileIsNull = true;
            }
            else
            {
                tempForPlayAudio = await PlayAudioFile(selectedSong, true, true, true);
            }
            UpNextPlaylist.Remove(item);
            ResetAndReloadUpNextPlaylist();
            if (tempForPlayAudio != null && !FileIsNull)
            {
                new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                PlayNext();
            }
            else if (FileIsNull)
            {
                new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                PlayNext();
            }
        }

        /// <summary>
        /// Only a left-button double-click plays the entry.
        /// </summary>
        private void UpNextItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var item = (sender as PlaylistApp.PlaylistItem).PlaylistItemContent as PlaylistApp.UpNextBoomPlaylistModel;
                PlayUpNextSong(item);
            }
        }

        private void NextFromItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var item = (sender as PlaylistApp.PlaylistItem).PlaylistItemContent as PlaylistApp.PlaylistModel;
                PlayNextFromSong(item);
            }
        }

        /// <summary>
        /// loop = true restarts the song even if it is the current one. The entry leaves Next From
        /// whether or not its file existed. selectedSongIndex is not changed, so PlayPrev still
        /// steps back from the earlier position.
        /// </summary>
        private async void PlayNextFromSong(PlaylistApp.PlaylistModel item)
        {
            LoadSongCallType = LoadSongFuncCallType.Manual;
            var tempForPlayAudio = await PlayAudioFile(item, true, true, true);
            NextFromPlaylist.Remove(item);
            if (tempForPlayAudio != null)
            {
                new Dialogs.DialogBox(Loc.LocStrings.FileDoesntExistText + "\n" + tempForPlayAudio, DialogBoxButtons.PrimarySecondary, "").ShowDialog();
                PlayNext();
            }
        }

        private void NextFromItem_PlayButtonClick(object sender, EventArgs e)
        {
            var item = (sender as PlaylistApp.PlaylistItem).PlaylistItemContent as PlaylistApp.PlaylistModel;
            PlayNextFromSong(item);
        }
        /// <summary>
        /// Records whether the player area's radio toggle was opened or closed.
        /// </summary>
        private void PlayerGridRadioToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            _analyticsLogger.RecordEvent(LogConstant.Event.TogglePlayer, new Dictionary<string, object>
            {
                ["Is Open"] = PlayerGridRadioToggleBtn.IsChecked.Value
            });
        }
        #endregion
        private void PlayerVolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_audioPlayer != null)
            {
                // The slider can raise changes before the player is assigned, hence the null
                // check.
                _audioPlayer.Volume = e.NewValue;
            }
        }

        #region Placeholder

        /// <summary>
        /// Executed with the clicked element as parameter when the join placeholder is clicked,
        /// together with PlaceHolderClicked.
        /// </summary>
        public ICommand PlaceholderCommand
        {
            get { return (ICommand)GetValue(PlaceholderCommandProperty); }
            set { SetValue(PlaceholderCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PlaceholderCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PlaceholderCommandProperty =
            DependencyProperty.Register("PlaceholderCommand", typeof(ICommand), typeof(BoomPlayer));

        public event Action PlaceHolderClicked;

        private void OnJoinClick(object sender, RoutedEventArgs e)
        {
            // The radio control and the search popup close before the command runs.
            IsRadioControlOpen = false;
            IsSearchPopupOpen = false;
            PlaceholderCommand?.Execute(sender);
            PlaceHolderClicked?.Invoke();
        }
        #endregion

        /// <summary>
        /// Opens the timer choices above the button instead of at the pointer.
        /// </summary>
        private void SleepTimerButton_Click(object sender, RoutedEventArgs e)
        {
            var contextMenu = SleepTimerButton.ContextMenu;
            contextMenu.PlacementTarget = SleepTimerButton;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            contextMenu.IsOpen = true;
        }

        private void TimerContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // The menu item's Tag holds minutes, so a Tag of 15 gives 900 seconds.
            SleepTimer(Convert.ToInt32(menuItem.Tag) * 60);
        }

        private void UserInput_Click(object sender, RoutedEventArgs e)
        {
            TimeSpan timeSpan = new Dialogs.TimerDialog(Loc.LocStrings.SleepTimerText, DialogBoxButtons.Primary, "").ShowDialog();
            // A zero duration from the dialog sets no timer.
            if (timeSpan.TotalSeconds != 0)
            {
                SleepTimer(timeSpan.TotalSeconds);
            }
        }

        /// <summary>
        /// Any running timer stops and is replaced by a new one that ticks every second on the UI
        /// dispatcher. The captured remaining time drops by one second per tick and is shown in the
        /// tooltip. At zero the playing flags are cleared and the timer stops. For 900 seconds, the
        /// first tick arrives one second in showing 00:15:00, and the stop comes on the 901st tick.
        /// </summary>
        private void SleepTimer(double seconds)
        {
            _sleepTimer.Stop();
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            _sleepTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, (object o, EventArgs args) =>
            {
                SleepTimerButton.ToolTip = time.ToString("c");
                if (time == TimeSpan.Zero)
                {
                    Settings.Default.Player.IsPlayerPlaying = false;
                    Settings.Default.Radio.IsRadioPlaying = false;
                    _sleepTimer.Stop();
                    SleepTimerButton.ToolTip = Loc.LocStrings.SleepTimerText;
                    StopTimerMenuItem.Visibility = Visibility.Collapsed;
                }
                time = time.Add(TimeSpan.FromSeconds(-1));
            }, Application.Current.Dispatcher);
            _sleepTimer.Start();
            StopTimerMenuItem.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stops the countdown without touching playback and restores the tooltip.
        /// </summary>
        private void StopTimer_Click(object sender, RoutedEventArgs e)
        {
            _sleepTimer.Stop();
            StopTimerMenuItem.Visibility = Visibility.Collapsed;
            SleepTimerButton.ToolTip = Loc.LocStrings.SleepTimerText;
        }

        private void ClearBoomPlayerButton_Click(object sender, RoutedEventArgs e)
        {
            ClearPlayer();
        }
        /// <summary>
        /// Full reset: the player, the stored IsNextFrom flags and Up Next table, every playing
        /// flag and the saved selection, so launch restores nothing. It also clears the selected
        /// station and the current song's playing mark. CurrentlyPlayingPlaylist and
        /// selectedSongIndex are kept. The grid and both queues change through the dispatcher.
        /// </summary>
        public void ClearPlayer()
        {
            IsProgressVisible = false;
            _audioPlayer.ResetModernPlayer();
            PlaylistApp.Data.PlaylistDataAccess.ResetIsNextFromStatus();
            PlaylistApp.Data.UpNextPlaylistDataAccess.Instance.DeleteAllFromUpNext();
            Settings.Default.Player.IsPlayPauseButtonEnabled = false;
            Settings.Default.Player.IsPlayerPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
            Settings.Default.Radio.IsRadioPlaying = false;
            Settings.Default.Player.PreviousSongIndex = -1;
            Settings.Default.Playlist.IsPlaylistSelected = false;
            Settings.Default.PlayerData.SelectedSongPlaylistContainer = "";
            Settings.Default.PlayerData.SelectedSongId = -1;
            Settings.Default.PlayerData.SelectedSongLocation = "";
            Settings.Default.PlayerData.SelectedUserPlaylistName = "";
            Settings.Default.PlayerData.SelectedPlaylistType = "";
            if (radioHelper.selectedRadio != null)
            {
                radioHelper.selectedRadio.IsLoaded = true;
                radioHelper.selectedRadio.CurrentlyPlaying = false;
            }
            radioHelper.selectedRadio = null;
            if (CurrentlyPlayingMedia != null && CurrentlyPlayingMedia.Source != null)
            {
                CurrentlyPlayingMedia.CurrentlyPlaying = false;
                PlaylistApp.Data.PlaylistDataAccess.UpdateCurrentlyPlayingValueInPlaylist(CurrentlyPlayingMedia);
            }
            CurrentlyPlayingMedia = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                PlayerGrid.Visibility = Visibility.Collapsed;
                UpNextPlaylist.Clear();
                NextFromPlaylist.Clear();
            });
        }

        private void PlaylistButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the playlist popup open or closed.
            PlaylistPopup.IsOpen = !PlaylistPopup.IsOpen;
            return;
        }

        /// <summary>
        /// Empties Next From in memory and clears every stored IsNextFrom flag.
        /// </summary>
        private void OnClearAllNextFromClick(object sender, RoutedEventArgs e)
        {
            NextFromPlaylist.Clear();
            PlaylistApp.Data.PlaylistDataAccess.ResetIsNextFromStatus();
        }

        /// <summary>
        /// With the collection emptied, the rewrite deletes all stored Up Next rows and adds none
        /// back.
        /// </summary>
        private void OnClearAllUpNextClick(object sender, RoutedEventArgs e)
        {
            UpNextPlaylist.Clear();
            ResetAndReloadUpNextPlaylist();
        }

        /// <summary>
        /// The history is cleared, the now empty collection is reloaded, and the no-recent panel is
        /// shown while the popup stays open.
        /// </summary>
        private void OnRadioClearSearchHistoryClick(object sender, RoutedEventArgs e)
        {
            IsSearchPopupOpen = true;
            RadioSearchHistoryDataAccess.Instance.ClearRadioSearchHisory();
            RadioSearchHistoryDataAccess.Instance.LoadRadioSearchHistory(radioHelper.RadioSearchHistoryCollection);
            NoRecentSearchGridVisibility = Visibility.Visible;
            RadioSuggestionsGridVisibility = Visibility.Collapsed;
            NoSearchResultsGridVisibility = Visibility.Collapsed;
            RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
            PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
            PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same as the radio history clear, for playlist search history.
        /// </summary>
        private void OnPlaylistClearSearchHistoryClick(object sender, RoutedEventArgs e)
        {
            IsSearchPopupOpen = true;
            PlaylistApp.Data.PlaylistSearchHistoryDataAccess.Instance.ClearPlaylistSearchHisory();
            PlaylistApp.Data.PlaylistSearchHistoryDataAccess.Instance.LoadPlaylistSearchHistory(PlaylistSearchHistoryCollection);
            NoRecentSearchGridVisibility = Visibility.Visible;
            NoSearchResultsGridVisibility = Visibility.Collapsed;
            RadioSuggestionsGridVisibility = Visibility.Collapsed;
            RadioSuggestionsHistoryVisibility = Visibility.Collapsed;
            PlaylistSuggestionsGridVisibility = Visibility.Collapsed;
            PlaylistSuggestionsHistoryVisibility = Visibility.Collapsed;
        }
        #region RadioHistory
        /// <summary>
        /// Synchronous, on the calling thread. The stored table is emptied, and a negative delete
        /// result skips the rewrite. Each entry's PlaylistIndex is the position of the first entry
        /// with the same Id and container, so the entries A, B, A are stored as 0, 1, 0.
        /// </summary>
        public void ResetAndReloadUpNextPlaylist()
        {
            var totalRowsDeleted = PlaylistApp.Data.UpNextPlaylistDataAccess.Instance.DeleteAllFromUpNext();
            if (totalRowsDeleted > -1)
            {
                foreach (var item in UpNextPlaylist)
                {
                    PlaylistApp.UpNextBoomPlaylistModel tempUpNextItem = item;
                    tempUpNextItem.PlaylistIndex = UpNextPlaylist.IndexOf(UpNextPlaylist.Where(i => i.Id == item.Id && i.PlaylistContainer == item.PlaylistContainer).FirstOrDefault());
                    PlaylistApp.Data.UpNextPlaylistDataAccess.Instance.AddRow(tempUpNextItem);
                }
            }
        }
        #endregion
        #region UpNextPlaylist
        /// <summary>
        /// Async void. It queues the AddedFileCount newest library songs by AddedTime, newest
        /// first. The newest one goes into Up Next at once, and PlayNext starts it if the player
        /// area is hidden. The rest are appended in the background, then Up Next is stored and the
        /// saved playlist type becomes the whole library. For 3 added files, the newest plays and
        /// the other two follow.
        /// </summary>
        public async void PlayAndAddSongToUpNext(int AddedFileCount)
        {
            // Zero added files queues nothing, and no call to First is made on an empty sequence.
            if (AddedFileCount == 0) { return; }

            var tempRecentlyPlayed = PlaylistController.AllSongsPlaylistItems.ToList().OrderByDescending(item => item.AddedTime).Take(AddedFileCount);
            var sortedTemp = tempRecentlyPlayed.OrderByDescending(s => s.AddedTime);
            var firstItem = sortedTemp.First();
            var playSong = new PlaylistApp.UpNextBoomPlaylistModel()
            {
                Id = firstItem.Id,
                Source = firstItem.Source,
                Title = firstItem.Title,
                Artist = firstItem.Artist,
                AlbumArt = firstItem.AlbumArt,
                Year = firstItem.Year,
                AddedTime = firstItem.AddedTime,
                Time = firstItem.Time,
                CurrentlyPlaying = firstItem.CurrentlyPlaying,
                LastPlayedTime = firstItem.LastPlayedTime,
                PlayCount = firstItem.PlayCount,
                PlaylistContainer = firstItem.PlaylistContainer,
                PlaylistIndex = -1
            };
            UpNextPlaylist.Add(playSong);
            if (PlayerGrid.Visibility == Visibility.Collapsed)
            {
                PlayNext();
            }
            await AddToUpNext(sortedTemp);
            UpdateUpNextPlaylistDatabase();
            Settings.Default.PlayerData.SelectedPlaylistType = "AllSongsPlaylistViewModel";
        }

        /// <summary>
        /// Starts at index 1 because PlayAndAddSongToUpNext already queued the first item.
        /// PlaylistIndex stays -1 until storage assigns positions. The loop runs on a worker
        /// thread, and each Add goes through the dispatcher.
        /// </summary>
        private async Task AddToUpNext(IEnumerable<PlaylistApp.PlaylistModel> collection)
        {
            await Task.Run(() =>
            {
                for (int i = 1; i < collection.Count(); i++)
                {
                    PlaylistApp.PlaylistModel item = collection.ElementAt(i);
                    PlaylistApp.UpNextBoomPlaylistModel tempUpNextItem = new PlaylistApp.UpNextBoomPlaylistModel()
                    {
                        Id = item.Id,
                        Source = item.Source,
                        Title = item.Title,
                        Artist = item.Artist,
                        AlbumArt = item.AlbumArt,
                        Year = item.Year,
                        AddedTime = item.AddedTime,
                        Time = item.Time,
                        CurrentlyPlaying = item.CurrentlyPlaying,
                        LastPlayedTime = item.LastPlayedTime,
                        PlayCount = item.PlayCount,
                        PlaylistContainer = item.PlaylistContainer,
                        PlaylistIndex = -1
                    };
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        UpNextPlaylist.Add(tempUpNextItem);
                    });
                }
            });
        }

        /// <summary>
        /// Fire-and-forget. The stored queue is emptied, then each entry gets its list position as
        /// PlaylistIndex before its row is added. Errors are ignored.
        /// </summary>
        private async void UpdateUpNextPlaylistDatabase()
        {
            await Task.Run(() =>
            {
                try
                {
                    PlaylistApp.Data.UpNextPlaylistDataAccess.Instance.DeleteAllFromUpNext();
                    foreach (var item in UpNextPlaylist)
                    {
                        item.PlaylistIndex = UpNextPlaylist.IndexOf(UpNextPlaylist.Where(i => i.Id == item.Id && i.PlaylistContainer == item.PlaylistContainer).FirstOrDefault());
                        PlaylistApp.Data.UpNextPlaylistDataAccess.Instance.AddRow(item);
                    }
                }
                catch (Exception)
                {
                }
            });
        }
        private void UpNextQueueListview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting in one queue list clears the other, so only one queue has a selection at a
            // time.
            if ((sender as ListView).SelectedIndex != -1)
            {
                NextFromQueueListview.SelectedIndex = -1;
            }
        }

        private void NextFromQueueListview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListView).SelectedIndex != -1)
            {
                UpNextQueueListview.SelectedIndex = -1;
            }
        }

        #endregion
        /// <summary>
        /// Does nothing while a station is selected and the radio view is open. Otherwise it clears
        /// the playing flags and the saved selection. With IsDeleted, the song's entry for
        /// playlistName is cut from its container string, so "Road$Gym$" with "Gym" becomes
        /// "Road$", and the change is stored; without it, only the playing mark is stored. The
        /// player area is then hidden, both queues emptied, and with IsDeleted
        /// CurrentlyPlayingPlaylist is cleared as well.
        /// </summary>
        public void ResetCurrentPlayingSong(string playlistName = "", bool IsDeleted = true)
        {
            if (radioHelper.selectedRadio != null && Settings.Default.Radio.IsRadioPlayerOpen)
            {
                return;
            }
            Settings.Default.Player.IsPlayPauseButtonEnabled = false;
            Settings.Default.Player.IsPlayerPlaying = false;
            Settings.Default.Player.IsMediaPlaying = false;
            Settings.Default.Player.PreviousSongIndex = -1;
            Settings.Default.Playlist.IsPlaylistSelected = false;
            Settings.Default.PlayerData.SelectedSongPlaylistContainer = "";
            Settings.Default.PlayerData.SelectedSongId = -1;
            Settings.Default.PlayerData.SelectedSongLocation = "";
            Settings.Default.PlayerData.SelectedUserPlaylistName = "";
            Settings.Default.PlayerData.SelectedPlaylistType = "";
            if (CurrentlyPlayingMedia != null && CurrentlyPlayingMedia.Source != null && IsDeleted)
            {
                CurrentlyPlayingMedia.CurrentlyPlaying = false;
                if (CurrentlyPlayingMedia.PlaylistContainer.Contains(playlistName))
                {
                    CurrentlyPlayingMedia.PlaylistContainer = CurrentlyPlayingMedia.PlaylistContainer.Replace(playlistName + "$", "");
                }
                PlaylistApp.Data.PlaylistDataAccess.UpdatePlaylistContainerValueInPlaylist(CurrentlyPlayingMedia, true);
            }
            else if (CurrentlyPlayingMedia != null && CurrentlyPlayingMedia.Source != null)
            {
                CurrentlyPlayingMedia.CurrentlyPlaying = false;
                PlaylistApp.Data.PlaylistDataAccess.UpdateCurrentlyPlayingValueInPlaylist(CurrentlyPlayingMedia);
            }
            CurrentlyPlayingMedia = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                PlayerGrid.Visibility = Visibility.Collapsed;
                UpNextPlaylist.Clear();
                NextFromPlaylist.Clear();
                if (IsDeleted)
                {
                    CurrentlyPlayingPlaylist.Clear();
                }
            });
            _audioPlayer.ResetModernPlayer();
            PlaylistApp.Data.PlaylistDataAccess.ResetIsNextFromStatus();
        }

        public void CheckIfPlayingPlaylistIsDeleted(string playlistName)
        {
            // Matches only when the saved container is exactly the name followed by "$". A song
            // saved with "Road$Gym$" is therefore not reset when "Road" is deleted.
            if (CurrentlyPlayingMedia != null && Settings.Default.PlayerData.SelectedSongPlaylistContainer == playlistName + "$")
            {
                ResetCurrentPlayingSong(playlistName, true);
            }
        }

        /// <summary>
        /// The values returned by CurrentlyPlayingMediaType.
        /// </summary>
        public enum MediaPlayerType
        {
            Radio = 0,
            Music = 1,
            None = 2,
        }
    }
}
