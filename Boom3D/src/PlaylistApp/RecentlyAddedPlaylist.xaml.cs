/*
 * Shows up to 20 of the most recently added songs, newest first, leaving out songs with no
 * recorded add time. The page binds to its own collection, rebuilds it when it is created and
 * again on each Loaded event. Delete removes the song through the playlist controller and every
 * entry here with the same source, then moves playback on if that song was selected. Playing a row
 * hands this list and the row's index to the player. PropertyChanged starts with an empty handler,
 * so it can be raised without a null check.
 */
using Boom3D.Controls;
using Foundation.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Boom3D.PlaylistApp
{
    /// <summary>
    /// Interaction logic for RecentlyAddedPlaylist.xaml
    /// </summary>
    public partial class RecentlyAddedPlaylist : Page,  INotifyPropertyChanged
    {
        private IDialogService _dialogService;

        /// <summary>
        /// Backs Instance; the first read of Instance builds the page.
        /// </summary>
        private static RecentlyAddedPlaylist instance;
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// LoadPlaylist refills this same collection rather than replacing it, so bindings to it
        /// stay attached.
        /// </summary>
        public ObservableCollection<PlaylistModel> PlaylistItems { get; set; }

        public RecentlyAddedPlaylist()
        {
            _dialogService = ServiceProvider.Get<IDialogService>();
            // Created before InitializeComponent and LoadPlaylist, which bind and fill it.
            PlaylistItems = new ObservableCollection<PlaylistModel>();

            InitializeComponent();
            DataContext = this;
            LoadPlaylist();
        }

        public static RecentlyAddedPlaylist Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RecentlyAddedPlaylist();
                }
                return instance;
            }
        }

        /// <summary>
        /// Loads the recently added playlist.
        /// </summary>
        public void LoadPlaylist()
        {
            // Sorted by AddedTime, newest first, and cut to 20 before the default-time filter, so
            // songs with no add time sort last and are dropped. With 30 songs of which 12 have a
            // time, those 12 are shown.
            IEnumerable<PlaylistModel> recentlyAdded = PlaylistController.AllSongsPlaylistItems.OrderByDescending(item => item.AddedTime).ToList().Take(20);

            PlaylistItems.Clear();

            foreach (PlaylistModel item in recentlyAdded)
            {
                // default is the DateTime-style zero value, meaning no add time was recorded.
                if (item.AddedTime != default)
                {
                    PlaylistItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Runs on every load, so songs added while the page was hidden appear.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        /// <summary>
        /// Initializes the page.
        /// </summary>
        private void Init()
        {
            LoadPlaylist();
        }

        private void Playlist_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ListView lv = sender as ListView;
                // A SelectedIndex of -1 means no row is selected, so nothing happens.
                if (lv.SelectedIndex != -1)
                {
                    PlaylistModel pItem = (PlaylistModel)lv.SelectedItem;
                    DialogResult res = _dialogService.ShowDialog(Loc.LocStrings.DeleteSongMessage, DialogBoxButtons.PrimarySecondary, Loc.LocStrings.DeleteSongText, "", "Ok", "Cancel", "Close");

                    if (res == DialogResult.Ok)
                    {
                        PlaylistController.DeleteItem(pItem);

                        // Matches are gathered first because removing from PlaylistItems while the
                        // Where still enumerates it would throw; every entry with the same Source
                        // goes.
                        System.Collections.ObjectModel.ObservableCollection<PlaylistModel> itemsToDelete = new System.Collections.ObjectModel.ObservableCollection<PlaylistModel>();
                        foreach (PlaylistModel item in PlaylistItems.Where(i => i.Source == pItem.Source))
                        {
                            itemsToDelete.Add(item);
                        }

                        foreach (PlaylistModel item in itemsToDelete)
                        {
                            PlaylistItems.Remove(item);
                        }

                        // A deleted selected song makes the player advance, playing only if it was
                        // playing.
                        if (Settings.Default.PlayerData.SelectedSongId == pItem.Id)
                        {
                            if (Settings.Default.Player.IsPlayerPlaying)
                            {
                                BoomPlayer.Instance.PlayNext(true, false, false);
                            }
                            else
                            {
                                BoomPlayer.Instance.PlayNext(false, false, false);
                            }
                        }
                    }
                }
            }
        }

        private void PlaylistItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left button starts playback.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                PlaylistModel item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
                PlayFile(item);
            }
        }

        private void PlayFile(PlaylistModel item)
        {
            BoomPlayer.Instance.LoadSongCallType = LoadSongFuncCallType.Manual;

            // Selecting first keeps Playlist.SelectedIndex in step with the item passed below.
            Playlist.SelectedItem = item;

            // The page's class name records the source playlist, and the user playlist name is
            // cleared.
            Settings.Default.PlayerData.SelectedPlaylistType = nameof(RecentlyAddedPlaylist);
            Settings.Default.PlayerData.SelectedUserPlaylistName = "";

            // Passes the singleton's list, which is this page's list when this page is the
            // singleton.
            BoomPlayer.Instance.PlayAndLoad(Instance.PlaylistItems, item, Playlist.SelectedIndex);
        }

        /// <summary>
        /// Raised by a PlaylistItem row's play button; the row is the sender and carries the song.
        /// </summary>
        private void PlaylistItem_PlayButtonClick(object sender, System.EventArgs e)
        {
            PlaylistModel item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
            PlayFile(item);
        }
    }
}
