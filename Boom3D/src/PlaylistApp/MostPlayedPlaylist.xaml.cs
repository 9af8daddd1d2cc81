/*
 * Shows up to 20 songs with the highest play counts, leaving out songs never played. The page
 * binds to its own collection, rebuilds it when it is created and again on each Loaded event, so
 * counts changed while it was hidden appear. Delete removes the song through the playlist
 * controller and from this list, then moves playback on if that song was selected. Playing a row
 * hands this list and the row's index to the player.
 */
using Boom3D.Controls;
using Foundation.Core;
using Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.PlaylistApp
{
    /// <summary>
    /// Interaction logic for MostPlayedPlaylist.xaml
    /// </summary>
    public partial class MostPlayedPlaylist : Page
    {
        private IDialogService _dialogService;

        /// <summary>
        /// Backs Instance; the first read of Instance builds the page.
        /// </summary>
        private static MostPlayedPlaylist instance;
        /// <summary>
        /// LoadPlaylist clears and refills this same collection rather than replacing it, so
        /// bindings to it stay attached.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PlaylistModel> PlaylistItems { get; set; }

        public MostPlayedPlaylist()
        {
            _dialogService = ServiceProvider.Get<IDialogService>();
            // Created before InitializeComponent and LoadPlaylist, which fill and bind it.
            PlaylistItems = new System.Collections.ObjectModel.ObservableCollection<PlaylistModel>();

            InitializeComponent();
            DataContext = this;
            LoadPlaylist();
        }

        public static MostPlayedPlaylist Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MostPlayedPlaylist();
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs on every load, not only the first, so the list is rebuilt each time the page is
        /// shown.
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

        /// <summary>
        /// Loads the most played playlist.
        /// </summary>
        public void LoadPlaylist()
        {
            // Sorted by play count, highest first, and cut to 20 before the zero filter; songs
            // with equal counts keep their library order. With 25 songs of which 5 were played,
            // the top 20 holds those 5 and 15 unplayed ones, so 5 are shown.
            IEnumerable<PlaylistModel> mostPlayed = PlaylistController.AllSongsPlaylistItems.OrderByDescending(item => item.PlayCount).ToList().Take(20);

            PlaylistItems.Clear();

            foreach (PlaylistModel item in mostPlayed)
            {
                if (item.PlayCount != 0)
                {
                    PlaylistItems.Add(item);
                }
            }
        }

        private void Playlist_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ListView lv = sender as ListView;
                if (lv.SelectedIndex != -1)
                {
                    PlaylistModel pItem = (PlaylistModel)lv.SelectedItem;
                    DialogResult res = _dialogService.ShowDialog(Loc.LocStrings.DeleteSongMessage, DialogBoxButtons.PrimarySecondary, Loc.LocStrings.DeleteSongText, "", "Ok", "Cancel", "Close");

                    if (res == DialogResult.Ok)
                    {
                        PlaylistController.DeleteItem(pItem);

                        // Matches are gathered first because removing from PlaylistItems while the
                        // Where still enumerates it would throw. Every entry with the same Source
                        // is removed, not just the selected row.
                        System.Collections.ObjectModel.ObservableCollection<PlaylistModel> itemsToDelete = new System.Collections.ObjectModel.ObservableCollection<PlaylistModel>();
                        foreach (PlaylistModel item in PlaylistItems.Where(i => i.Source == pItem.Source))
                        {
                            itemsToDelete.Add(item);
                        }

                        foreach (PlaylistModel item in itemsToDelete)
                        {
                            PlaylistItems.Remove(item);
                        }

                        // As in the other pages, a deleted selected song makes the player advance,
                        // playing only if it was playing.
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
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                PlaylistModel item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
                PlayFile(item);
            }
        }

        private void PlayFile(PlaylistModel item)
        {
            BoomPlayer.Instance.LoadSongCallType = LoadSongFuncCallType.Manual;

            Playlist.SelectedItem = item;

            // Here the page's class name, not a view model name, records the source playlist.
            Settings.Default.PlayerData.SelectedPlaylistType = nameof(MostPlayedPlaylist);
            Settings.Default.PlayerData.SelectedUserPlaylistName = "";

            // Passes the singleton's list, which is this page's list when this page is the
            // singleton.
            BoomPlayer.Instance.PlayAndLoad(Instance.PlaylistItems, item, Playlist.SelectedIndex);
        }

        private void PlaylistItem_PlayButtonClick(object sender, EventArgs e)
        {
            PlaylistModel item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
            PlayFile(item);
        }
    }
}
