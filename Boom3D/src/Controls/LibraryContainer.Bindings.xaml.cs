/*
 * Backs the library side panel. It holds the fixed radio, explore and default-playlist entry lists
 * and the user playlists kept in PlaylistController.CustomPlaylists, and it shows the page of
 * whichever entry is selected. Selecting an entry runs the coerce callback of SelectedLibraryItem.
 * That callback clears the saved selection indexes of the other lists in Foundation.Core.Settings
 * and navigates LibraryPageFrame. Creating and renaming user playlists write to
 * UserPlaylistDataAccess first, and change the in-memory collections and settings only when it
 * reports changed rows. The constructor sets the starting selection from settings and login state,
 * then wires the commands and fills the collections, in that order.
 */
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.PlaylistApp;
using Boom3D.PlaylistApp.Data;
using Boom3D.RadioApp;
using JalnoZa.Logger;
using Loc;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Boom3D.Controls.RelayCommand;
using static Boom3D.RadioApp.RadioHelper;
using LogConstant = Foundation.Core.LogConstant;

namespace Boom3D.Controls
{
    public partial class LibraryContainer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty delegate, so raising the event needs no subscriber.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Raises PropertyChanged for the plain CLR properties below. In WPF the default empty name
        /// means every property changed.
        /// </summary>
        public void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Points to the most recently constructed instance; each new construction replaces it.
        /// </summary>
        public static LibraryContainer Instance = null;

        private IAnalytics _analyticsLogger;

        public LibraryContainer()
        {
            InitializeComponent();
            Instance = this;
            // Used by CloseBtn_Click to record the player toggle event.
            _analyticsLogger = ServiceProvider.Get<IAnalytics>();

            // When no radio, default-playlist or user-playlist entry is saved as selected (all
            // three are -1), the first radio entry is selected, so the panel does not open with
            // nothing chosen.
            if (Foundation.Core.Settings.Default.Radio.RadioOptionsSelectedIndex == -1
                && Foundation.Core.Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex == -1
                && Foundation.Core.Settings.Default.Playlist.UserPlaylistSelectedIndex == -1)
            {
                Foundation.Core.Settings.Default.Radio.RadioOptionsSelectedIndex = 0;
            }

            // A logged-out user always starts on the first default playlist. This overrides the
            // step above and clears the radio and user-playlist selections.
            if (!Foundation.Core.Settings.Default.UserInfo.IsLoggedIn)
            {
                Foundation.Core.Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = 0;
                Foundation.Core.Settings.Default.Radio.RadioOptionsSelectedIndex = -1;
                Foundation.Core.Settings.Default.Playlist.UserPlaylistSelectedIndex = -1;
            }

            // InitCollections loads the user playlists from the database and sets UniqueID, so
            // playlist creation works only after it has run.
            InitCommands();
            InitCollections();
            // Goes through the setter so bindings are notified that the new-playlist text box
            // starts hidden.
            IsNewPlaylistTextBoxVisible = false;
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsRadioControlOpenProperty
            = DependencyProperty.Register("IsRadioControlOpen", typeof(bool), typeof(LibraryContainer), new PropertyMetadata(false));

        public bool IsRadioControlOpen
        {
            get { return (bool)GetValue(IsRadioControlOpenProperty); }
            set { SetValue(IsRadioControlOpenProperty, value); }
        }

        /// <summary>
        /// Registered with a coerce callback and no change callback, so the selection logic runs
        /// inside coercion each time the value is set.
        /// </summary>
        public static readonly DependencyProperty SelectedLibraryItemProperty = DependencyProperty.Register("SelectedLibraryItem", typeof(object), typeof(LibraryContainer)
            , new PropertyMetadata(null, null, coerceValueCallback: OnSelectedLibraryItemCoerceValue));

        public object SelectedLibraryItem
        {
            get { return GetValue(SelectedLibraryItemProperty); }
            set
            {
                SetValue(SelectedLibraryItemProperty, value);
            }
        }

        /// <summary>
        /// Static bridge that WPF's CoerceValueCallback requires. It forwards to the instance
        /// method and returns baseValue unchanged, so coercion never alters the selection. A
        /// non-null value must be a LibraryItem, because the cast throws otherwise.
        /// </summary>
        private static object OnSelectedLibraryItemCoerceValue(DependencyObject d, object baseValue)
        {
            var sender = d as LibraryContainer;

            if (sender != null)
            {
                sender.OnSelectedLibraryItemCoerceValue((LibraryItem)baseValue);

            }
            return baseValue;
        }
        /// <summary>
        /// Visible only while a radio entry is selected without internet access; it is recomputed
        /// on every selection.
        /// </summary>
        private Visibility _radioNetworkErrorVisibility = Visibility.Collapsed;
        public Visibility RadioNetworkErrorVisibility
        {
            get => _radioNetworkErrorVisibility;
            set
            {
                _radioNetworkErrorVisibility = value;
                OnPropertyChanged("RadioNetworkErrorVisibility");
            }
        }
        /// <summary>
        /// Keeps a single selection across the four entry lists. Each case clears the saved indexes
        /// of the other lists but leaves its own list's index, and then the frame navigates to the
        /// entry's page. A null value changes nothing, so the frame keeps its current page.
        /// </summary>
        private void OnSelectedLibraryItemCoerceValue(LibraryItem baseValue)
        {

            if (baseValue is not null)
            {
                // For example, picking a radio entry offline shows the network error, while
                // picking a default playlist offline hides it. Explore entries have the type
                // Explore, not Radio, so they never show it.
                if (!LibraryHelper.IsInternetAvailable() && baseValue.Type == LibraryType.Radio)
                    RadioNetworkErrorVisibility = Visibility.Visible;
                else
                    RadioNetworkErrorVisibility = Visibility.Collapsed;

                switch (baseValue.Type)
                {
                    case LibraryType.Radio:
                        Foundation.Core.Settings.Default.Playlist.ExploreRadiosSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.UserPlaylistSelectedIndex = -1;

                        // Only the radio case varies the search type: 0 when the user is logged
                        // in, 1 otherwise. Every other entry type sets 1.
                        if (Foundation.Core.Settings.Default.UserInfo.IsLoggedIn)
                        {
                            Foundation.Core.Settings.Default.Playlist.SearchTypeSelectedIndex = 0;
                        }
                        else
                        {
                            Foundation.Core.Settings.Default.Playlist.SearchTypeSelectedIndex = 1;
                        }
                        break;
                    case LibraryType.Explore:
                        Foundation.Core.Settings.Default.Radio.RadioOptionsSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.UserPlaylistSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.SearchTypeSelectedIndex = 1;
                        break;
                    case LibraryType.DefaultPlaylist:
                        Foundation.Core.Settings.Default.Playlist.ExploreRadiosSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Radio.RadioOptionsSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.UserPlaylistSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.SearchTypeSelectedIndex = 1;
                        break;
                    case LibraryType.UserPlaylist:
                        Foundation.Core.Settings.Default.Playlist.ExploreRadiosSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Radio.RadioOptionsSelectedIndex = -1;
                        Foundation.Core.Settings.Default.Playlist.SearchTypeSelectedIndex = 1;
                        break;
                }

                // Navigation happens after the settings indexes are updated, so the page being
                // shown sees the new selection state.
                LibraryPageFrame.Navigate(GetLibraryPage(baseValue));
            }
        }

        /// <summary>
        /// The page of a library entry, shown beside the entries. The radio and default playlist
        /// pages are kept once made; a user playlist page is made for its title.
        /// </summary>
        private static Page GetLibraryPage(LibraryItem item)
        {
            switch (item.PageName)
            {
                case PageType.AllSongsPlaylist: return AllSongsPlaylist.Instance;
                case PageType.RecentlyAddedPlaylist: return RecentlyAddedPlaylist.Instance;
                case PageType.RecentlyPlayedPlaylist: return RecentlyPlayedPlaylist.Instance;
                case PageType.MostPlayedPlaylist: return MostPlayedPlaylist.Instance;
                // The playlist title is passed on, so each user playlist gets the page that
                // GetInstance returns for that title.
                case PageType.UserPlaylist: return UserPlaylist.GetInstance(item.Title);
                // Each radio view reuses its static Instance when that is set, and otherwise a new
                // view is created.
                case PageType.LocalRadio: return LocalRadioView.Instance ?? new LocalRadioView();
                // Favourites are cached in this class's own static field instead of an Instance
                // property, so one view is made and reused.
                case PageType.FavouritesRadio: return _favouritesRadioView ??= new FavouritesRadioView();
                case PageType.CountryRadio: return CountryRadioView.Instance ?? new CountryRadioView();
                case PageType.PopularRadio: return PopularRadioView.Instance ?? new PopularRadioView();
                case PageType.MoodsRadio: return MoodsRadioView.Instance ?? new MoodsRadioView();
                case PageType.MusicGenreRadio: return MusicGenreRadioView.Instance ?? new MusicGenreRadioView();
                case PageType.ShowsOnAirRadio: return ShowsOnAirRadioView.Instance ?? new ShowsOnAirRadioView();
                case PageType.SpecialSelectionRadio: return SpecialSelectionRadioView.Instance ?? new SpecialSelectionRadioView();
                case PageType.SpotlightRadio: return SpotlightRadioView.Instance ?? new SpotlightRadioView();
                case PageType.TagsRadio: return TagsRadioView.Instance ?? new TagsRadioView();
                // The default covers TopicRadio and any page type not listed above.
                default: return TopicRadioView.Instance ?? new TopicRadioView();
            }
        }

        /// <summary>
        /// Set lazily by GetLibraryPage. Because it is static, all instances share it.
        /// </summary>
        private static FavouritesRadioView _favouritesRadioView;

        /// <summary>
        /// Backed by a dependency property with no metadata, so it is null until it is set.
        /// </summary>
        public ObservableCollection<PlaylistModel> CurrentlyDisplayedPlaylist
        {
            get { return (ObservableCollection<PlaylistModel>)GetValue(CurrentlyDisplayedPlaylistProperty); }
            set
            {
                SetValue(CurrentlyDisplayedPlaylistProperty, value);
            }
        }

        public static readonly DependencyProperty CurrentlyDisplayedPlaylistProperty = DependencyProperty.Register(nameof(CurrentlyDisplayedPlaylist),
            typeof(ObservableCollection<PlaylistModel>), typeof(LibraryContainer));

        /// <summary>
        /// NewPlaylistTextbox_LostFocus creates a playlist only while this is true, which is why
        /// Escape clears it before focus leaves.
        /// </summary>
        private bool _isNewPlaylistTextBoxVisible = false;
        public bool IsNewPlaylistTextBoxVisible
        {
            get => _isNewPlaylistTextBoxVisible;
            set
            {
                _isNewPlaylistTextBoxVisible = value;
                OnPropertyChanged("IsNewPlaylistTextBoxVisible");
            }
        }

        /// <summary>
        /// Mirrors IsExploreRadiosVisible; ExploreRadios flips both values together.
        /// </summary>
        private bool exploreDropDownPressed = false;
        private bool _isExploreRadiosVisible = false;
        public bool IsExploreRadiosVisible
        {
            get => _isExploreRadiosVisible;
            set
            {
                _isExploreRadiosVisible = value;
                OnPropertyChanged("IsExploreRadiosVisible");
            }
        }

        /// <summary>
        /// Filled once by InitCollections with four radio entries whose Ids are 0 to 3.
        /// </summary>
        ObservableCollection<LibraryItem> _radioOptions;
        public ObservableCollection<LibraryItem> RadioOptions
        {
            get
            {
                return _radioOptions;
            }
            set
            {
                _radioOptions = value;
                OnPropertyChanged("RadioOptions");
            }
        }

        /// <summary>
        /// The seven explore entries open the explore radio views through GetLibraryPage.
        /// </summary>
        private ObservableCollection<LibraryItem> exploreOptions;
        public ObservableCollection<LibraryItem> ExploreOptions
        {
            get
            {
                return exploreOptions;
            }
            set
            {
                exploreOptions = value;
                OnPropertyChanged("ExploreOptions");
            }
        }

        /// <summary>
        /// The order matters: LoadViewInPlaylistContainer always puts DefaultPlaylistOptions[0],
        /// the All Songs entry, first.
        /// </summary>
        private ObservableCollection<LibraryItem> defaultPlaylistOptions;
        public ObservableCollection<LibraryItem> DefaultPlaylistOptions
        {
            get
            {
                return defaultPlaylistOptions;
            }
            set
            {
                defaultPlaylistOptions = value;
                OnPropertyChanged("DefaultPlaylistOptions");
            }
        }

        /// <summary>
        /// Rebuilt by LoadViewInPlaylistContainer: the All Songs entry followed by the user
        /// playlists named in a song's PlaylistContainer.
        /// </summary>
        private ObservableCollection<LibraryItem> viewInUserPlaylist;
        public ObservableCollection<LibraryItem> ViewInUserPlaylist
        {
            get
            {
                return viewInUserPlaylist;
            }
            set
            {
                viewInUserPlaylist = value;
                OnPropertyChanged("ViewInUserPlaylist");
            }
        }

        /// <summary>
        /// A song waiting to go into the next playlist that AddUserPlaylist creates. It is cleared
        /// once added.
        /// </summary>
        PlaylistModel itemToAddInNewPlaylist;
        public PlaylistModel ItemToAddInNewPlaylist
        {
            get
            {
                return itemToAddInNewPlaylist;
            }
            set
            {
                itemToAddInNewPlaylist = value;
                OnPropertyChanged("ItemToAddInNewPlaylist");
            }
        }

        /// <summary>
        /// Initial default name, built from the placeholder index that is current when the instance
        /// is constructed.
        /// </summary>
        private string _NewPlaylistName = "Playlist" + NewPlaylistPlaceHolderIndex;
        /// <summary>
        /// Suffix for default names. An index of 0 gives "", so the name is "Playlist"; an index of
        /// 3 gives "3", so the name is "Playlist3".
        /// </summary>
        public static string NewPlaylistPlaceHolderIndex
        {
            get
            {
                if (Foundation.Core.Settings.Default.Playlist.NewUserPlaylistIndex == 0)
                {
                    return "";
                }
                else
                {
                    return Foundation.Core.Settings.Default.Playlist.NewUserPlaylistIndex.ToString();
                }
            }
        }
        /// <summary>
        /// The AddUserPlaylist and CreateNewPlaylist steps reset this to the default name after
        /// each attempt.
        /// </summary>
        public string NewPlaylistName
        {
            get => _NewPlaylistName;
            set
            {
                if (_NewPlaylistName != value)
                {
                    _NewPlaylistName = value;
                }
                // Notifies even when the value is unchanged, so bound controls refresh after a
                // reset to the same default name.
                OnPropertyChanged("NewPlaylistName");
            }
        }

        private string _RecentlyCreatedPlaylistName;
        /// <summary>
        /// Holds the title of the playlist just added, so the pending song can be put into it after
        /// NewPlaylistName has been reset.
        /// </summary>
        public string RecentlyCreatedPlaylistName
        {
            get => _RecentlyCreatedPlaylistName;
            set
            {
                if (_RecentlyCreatedPlaylistName != value)
                {
                    _RecentlyCreatedPlaylistName = value;
                }
                OnPropertyChanged("RecentlyCreatedPlaylistName");
            }
        }

        /// <summary>
        /// Id for the next created playlist. It is -1 until InitCollections sets it one above the
        /// highest loaded Id, then goes up by one per creation. Being static, it is shared by all
        /// instances.
        /// </summary>
        public static int UniqueID { get; set; } = -1;

        /// <summary>
        /// Commits the text box name as a new user playlist. If the name is taken, a dialog is
        /// shown, the default index moves on and the box stays open. Otherwise the row is written
        /// first, and the in-memory list changes only when the database reports at least one row
        /// added.
        /// </summary>
        internal void AddUserPlaylist()
        {
            // An empty box falls back to the current default name.
            if (NewPlaylistName == "")
                NewPlaylistName = "Playlist" + NewPlaylistPlaceHolderIndex;

            // Prevent duplicate playlist names
            if (PlaylistController.CustomPlaylists.Any(a => a.Title.Equals(NewPlaylistName)))
            {
                // The title match is exact and case-sensitive, so "playlist" and "Playlist" can
                // both exist.
                new DialogBox(LocStrings.PlaylistNameAlreadyExistsMessage, DialogBoxButtons.Primary).ShowDialog();
                Foundation.Core.Settings.Default.Playlist.NewUserPlaylistIndex += 1;
                NewPlaylistName = "Playlist" + NewPlaylistPlaceHolderIndex;
                return;
            }
            else
            {
                int rowsAffected = UserPlaylistDataAccess.Instance.AddRow<string>(NewPlaylistName);
                // The box is hidden whatever the row count, so a later LostFocus finds it hidden
                // and does not add again.
                IsNewPlaylistTextBoxVisible = false;
                if (rowsAffected > 0)
                {
                    // Only a default-named playlist advances the index. With index 2, adding
                    // "Playlist2" sets the index to 3, and the next default becomes "Playlist3". A
                    // typed name leaves the index at 2.
                    if (NewPlaylistName == "Playlist" + NewPlaylistPlaceHolderIndex)
                        Foundation.Core.Settings.Default.Playlist.NewUserPlaylistIndex += 1;
                    RecentlyCreatedPlaylistName = NewPlaylistName;           // Used to determine whether the if statement below is to be executed

                    // The new entry takes the current UniqueID and the running maximum sort index,
                    // and both are then bumped so the next playlist gets fresh values.
                    PlaylistController.CustomPlaylists.Add(new LibraryItem { Id = UniqueID, Title = NewPlaylistName, CustomPlaylistSortIndex = Foundation.Core.Settings.Default.Playlist.MaxCustomPlaylistSortIndex, Type = LibraryType.UserPlaylist, PageName = PageType.UserPlaylist });
                    UniqueID++;
                    Foundation.Core.Settings.Default.Playlist.MaxCustomPlaylistSortIndex += 1;
                    NewPlaylistName = "Playlist" + NewPlaylistPlaceHolderIndex;

                    // Selects the new entry, which Add placed last in the collection.
                    Foundation.Core.Settings.Default.Playlist.UserPlaylistSelectedIndex = PlaylistController.CustomPlaylists.Count - 1;

                    // RecentlyCreatedPlaylistName is used here because NewPlaylistName has already
                    // been reset above.
                    if (ItemToAddInNewPlaylist != null)
                    {
                        PlaylistController.AddItem(ItemToAddInNewPlaylist, RecentlyCreatedPlaylistName);
                        ItemToAddInNewPlaylist = null;
                    }
                }
            }
        }

        /// <summary>
        /// Original title of the playlist being renamed inline. It is held between key presses by
        /// TextBox_KeyUp and restored or cleared when editing ends; null means no rename is in
        /// progress.
        /// </summary>
        string selectedUserPlaylistName;
        /// <summary>
        /// Returns 0 when newTitle already belongs to a user playlist, which keeps the inline
        /// editor open; otherwise it returns 1.
        /// </summary>
        internal int RenameUserPlaylist(string OriginalTitle, string newTitle)
        {
            if (PlaylistController.CustomPlaylists.Any(a => a.Title.Equals(newTitle)))
            {
                new DialogBox(LocStrings.PlaylistNameAlreadyExistsMessage, DialogBoxButtons.Primary).ShowDialog();
                NewPlaylistName = "Playlist" + NewPlaylistPlaceHolderIndex;
                return 0;
            }
            else
            {
                var currentTitle = OriginalTitle;

                // The database rename comes first. The view models and saved player settings are
                // updated only when it changed a row.
                int rowsAffected = UserPlaylistDataAccess.Instance.RenamePlaylistInDatabase(currentTitle, newTitle);
                if (rowsAffected > 0)
                {
                    // The All Songs view model is told the old and new titles so it can update its
                    // records.
                    AllSongsPlaylistViewModel.Instance.RenamePlaylist(currentTitle, newTitle);

                    UserPlaylistViewModel.Instance.UserPlaylistTitle = newTitle;
                    // When the renamed playlist is the one saved as selected for playback, the
                    // saved name follows the rename so it still refers to an existing playlist.
                    if (Foundation.Core.Settings.Default.PlayerData.SelectedUserPlaylistName == OriginalTitle)
                    {
                        Foundation.Core.Settings.Default.PlayerData.SelectedUserPlaylistName = newTitle;
                        Foundation.Core.Settings.Default.PlayerData.SelectedPlaylistType = nameof(UserPlaylistViewModel);
                    }
                }
            }
            return 1;
        }

        #region Playlist Container

        /// <summary>
        /// Opens the inline text box with a default name. The command parameter is not used.
        /// </summary>
        public void CreateNewPlaylist(object obj)
        {
            //set number for playlist default name

            if (PlaylistController.CustomPlaylists.Any(a => a.Title.Equals(NewPlaylistName)))
            {
                Foundation.Core.Settings.Default.Playlist.NewUserPlaylistIndex += 1;
            }

            NewPlaylistName = "Playlist" + NewPlaylistPlaceHolderIndex;
            IsNewPlaylistTextBoxVisible = true;
            // Scrolls the panel to its end, then focuses the box and selects its text so typing
            // replaces the default name.
            BringSelectionIntoView();
            NewPlaylistTextbox.Focus();
            NewPlaylistTextbox.SelectAll();
        }

        private void BringSelectionIntoView()
        {
            LibraryContainerScrollViewer.ScrollToEnd();
        }
        #endregion

        private void JoinBoom(object obj)
        {

        }

        /// <summary>
        /// Puts the entry into inline edit mode. The command parameter must be a LibraryItem.
        /// </summary>
        private void RenamePlaylist(Object obj)
        {
            ((LibraryItem)obj).IsEditable = true;
        }

        /// <summary>
        /// Lists the All Songs entry and then every user playlist named in the song's
        /// PlaylistContainer, in the order the names appear.
        /// </summary>
        internal void LoadViewInPlaylistContainer(PlaylistModel selectedDataContext)
        {
            ViewInUserPlaylist.Clear();
            ViewInUserPlaylist.Add(DefaultPlaylistOptions[0]);
            // PlaylistContainer holds titles joined by '$'. For example, "Road$Gym" yields "Road"
            // and "Gym". A piece with no matching user playlist, such as an empty one, is skipped.
            var playlistTitleArray = selectedDataContext.PlaylistContainer.Split('$');
            foreach (var item in playlistTitleArray)
            {
                if (PlaylistController.CustomPlaylists.Any(s => s.Title == item))
                {
                    var libraryItem = PlaylistController.CustomPlaylists.First(s => s.Title == item);
                    ViewInUserPlaylist.Add(libraryItem);
                }
            }
        }

        #region Command Controllers

        /// <summary>
        /// Each call flips the explore list between shown and hidden.
        /// </summary>
        private void ExploreRadios(object obj)
        {
            if (!exploreDropDownPressed)
            {
                IsExploreRadiosVisible = true;
                exploreDropDownPressed = true;
            }
            else
            {
                IsExploreRadiosVisible = false;
                exploreDropDownPressed = false;
            }
        }

        /// <summary>
        /// Commands with private setters are assigned only in InitCommands.
        /// </summary>
        private ICommand createNewPlaylistCommand;
        public ICommand CreateNewPlaylistCommand
        {
            get
            {
                return createNewPlaylistCommand;
            }
            private set
            {
                createNewPlaylistCommand = value;
                OnPropertyChanged("CreateNewPlaylistCommand");
            }
        }

        private ICommand exploreRadiosCommand;
        public ICommand ExploreRadiosCommand
        {
            get
            {
                return exploreRadiosCommand;
            }
            private set
            {
                exploreRadiosCommand = value;
                OnPropertyChanged("ExploreRadiosCommand");
            }
        }

        private ICommand joinBoomCommand;
        public ICommand JoinBoomCommand
        {
            get
            {
                return joinBoomCommand;
            }
            private set
            {
                joinBoomCommand = value;
                OnPropertyChanged("JoinBoomCommand");
            }
        }

        private ICommand renamePlaylistCommand;
        public ICommand RenamePlaylistCommand
        {
            get
            {
                return renamePlaylistCommand;
            }
            set
            {
                renamePlaylistCommand = value;
                OnPropertyChanged("RenamePlaylistCommand");
            }
        }

        private ICommand deletePlaylistCommand;
        public ICommand DeletePlaylistCommand
        {
            get
            {
                return deletePlaylistCommand;
            }
            set
            {
                deletePlaylistCommand = value;
                OnPropertyChanged("DeletePlaylistCommand");
            }
        }

        private ICommand clearPlaylistCommand;
        public ICommand ClearPlaylistCommand
        {
            get
            {
                return clearPlaylistCommand;
            }
            set
            {
                clearPlaylistCommand = value;
                OnPropertyChanged("ClearPlaylistCommand");
            }
        }

        private ICommand clearAllSongsCommand;
        public ICommand ClearAllSongsCommand
        {
            get
            {
                return clearAllSongsCommand;
            }
            set
            {
                clearAllSongsCommand = value;
                OnPropertyChanged("ClearAllSongsCommand");
            }
        }

        #endregion

        /// <summary>
        /// Delete, clear and clear-all go straight to PlaylistController, which receives the
        /// command parameter.
        /// </summary>
        private void InitCommands()
        {
            CreateNewPlaylistCommand = new RelayCommand(CreateNewPlaylist);
            ExploreRadiosCommand = new RelayCommand(ExploreRadios);
            JoinBoomCommand = new RelayCommand(JoinBoom);
            RenamePlaylistCommand = new RelayCommand(RenamePlaylist);
            DeletePlaylistCommand = new RelayCommand(PlaylistController.DeletePlaylist);
            ClearPlaylistCommand = new RelayCommand(PlaylistController.ClearPlaylist);
            ClearAllSongsCommand = new RelayCommand(PlaylistController.ClearAllSongs);
        }

        /// <summary>
        /// Asks for a station name and URL, stores the station as a favourite, then starts playing
        /// it.
        /// </summary>
        private async void AddCustomRadioStation()
        {
            var url = "";
            var name = new CustomRadioDialogBox(LocStrings.EnterCustomRadioDetailsText
                                    , LocStrings.CustomRadioNameMessage
                                    , LocStrings.CustomRadioURLMessage).ShowDialog(out url);

            // The dialog returns the name and passes the URL out. An empty name adds nothing.
            if (name != "")
            {
                // The entered URL serves as both the permalink and the description.
                var radioContent = new RadioContent()
                {
                    Name = name,
                    Permalink = url,
                    Description = url,
                    IsCustomRadio = true
                };
                // Any exception from the favourites step is reported as the station already being
                // added, and the station is not played.
                try
                {
                    RadioItemViewModel.FavouriteRadiosHandling(radioContent);
                }
                catch (Exception)
                {
                    new DialogBox(LocStrings.CustomRadioAlreadyAddedMessage, DialogBoxButtons.Primary).ShowDialog();
                    return;
                }

                // A null result leaves playback unchanged. Otherwise Item1 holds the station
                // details and Item2 the stream URL to open.
                var streamSource = await ServiceProvider.Get<RadioHelper>().PlayTheRadio(radioContent);

                if (streamSource is not null)
                {
                    var radioDetails = streamSource.Item1;
                    string streamingURL = streamSource.Item2;

                    BoomPlayer.Instance.HandleRadioStreamOpen(radioDetails, streamingURL, true);
                }
            }
        }

        /// <summary>
        /// Builds the fixed entry lists in display order, then loads the user playlists. The saved
        /// selection indexes are positions in these lists.
        /// </summary>
        private void InitCollections()
        {
            RadioOptions = new ObservableCollection<LibraryItem>
            {
                new LibraryItem { Id = 0, Title = LocStrings.LocalText, PageName = PageType.LocalRadio, Type = LibraryType.Radio },
                new LibraryItem { Id = 1, Title = LocStrings.FavouritesText, PageName = PageType.FavouritesRadio, Type = LibraryType.Radio },
                new LibraryItem { Id = 2, Title = LocStrings.CountryText, PageName = PageType.CountryRadio, Type = LibraryType.Radio },
                new LibraryItem { Id = 3, Title = LocStrings.PopularText, PageName = PageType.PopularRadio, Type = LibraryType.Radio },
            };

            ExploreOptions = new ObservableCollection<LibraryItem>
            {
                new LibraryItem { Id = 0, Title = LocStrings.MoodsText, PageName = PageType.MoodsRadio, Type = LibraryType.Explore },
                new LibraryItem { Id = 0, Title = LocStrings.MusicGenreText, PageName = PageType.MusicGenreRadio, Type = LibraryType.Explore },
                new LibraryItem { Id = 0, Title = LocStrings.ShowsonAirText, PageName = PageType.ShowsOnAirRadio, Type = LibraryType.Explore },
                new LibraryItem { Id = 0, Title = LocStrings.SpecialSelectionText, PageName = PageType.SpecialSelectionRadio, Type = LibraryType.Explore },
                new LibraryItem { Id = 0, Title = LocStrings.SpotlightText, PageName = PageType.SpotlightRadio, Type = LibraryType.Explore },
                new LibraryItem { Id = 0, Title = LocStrings.TagsText, PageName = PageType.TagsRadio, Type = LibraryType.Explore},
                new LibraryItem { Id = 0, Title = LocStrings.TopicText, PageName = PageType.TopicRadio, Type=LibraryType.Explore},
            };

            DefaultPlaylistOptions = new ObservableCollection<LibraryItem>
            {
                new LibraryItem { Id = 0, Title = LocStrings.AllSongsText, PageName = PageType.AllSongsPlaylist, Type = LibraryType.DefaultPlaylist },
                new LibraryItem { Id = 0, Title = LocStrings.RecentlyAddedText, PageName = PageType.RecentlyAddedPlaylist, Type = LibraryType.DefaultPlaylist },
                new LibraryItem { Id = 0, Title = LocStrings.RecentlyPlayedText, PageName = PageType.RecentlyPlayedPlaylist, Type = LibraryType.DefaultPlaylist },
                new LibraryItem { Id = 0, Title = LocStrings.MostPlayedText, PageName = PageType.MostPlayedPlaylist, Type = LibraryType.DefaultPlaylist },
            };

            ViewInUserPlaylist = new ObservableCollection<LibraryItem>();

            // Fills the shared CustomPlaylists collection from the database.
            UserPlaylistDataAccess.Instance.AddUserPlaylistsToCollection(PlaylistController.CustomPlaylists);
            // Must follow loading so that new Ids start above the loaded ones.
            UniqueID = PlaylistController.NewCustomPlaylistId();
        }
    }
}
