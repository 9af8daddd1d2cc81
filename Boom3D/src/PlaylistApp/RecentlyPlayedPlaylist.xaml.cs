using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.PlaylistApp
{
    /// <summary>
    /// Interaction logic for RecentlyPlayedPlaylist.xaml
    /// </summary>
    public partial class RecentlyPlayedPlaylist : Page, INotifyPropertyChanged
    {
        private IDialogService _dialogService;
        /// <summary>
        /// Created on first access through Instance and reused afterwards; PlayFile hands this
        /// shared page's PlaylistItems to the player.
        /// </summary>
        private static RecentlyPlayedPlaylist instance;

        public ObservableCollection<PlaylistModel> PlaylistItems { get; set; }

        public new event PropertyChangedEventHandler PropertyChanged = delegate { };
        public RecentlyPlayedPlaylist()
        {
            _dialogService = ServiceProvider.Get<IDialogService>();
            PlaylistItems = new ObservableCollection<PlaylistModel>();
            this.InitializeComponent();
            DataContext = this;
            // The list is filled here and again on every Loaded, so songs played since the page
            // was last shown appear.
            LoadPlaylist();
        }

        public static RecentlyPlayedPlaylist Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RecentlyPlayedPlaylist();
                }
                return instance;
            }
        }
        public void LoadPlaylist()
        {
            // Takes the 20 most recent first, then drops items still at the default
            // LastPlayedTime, so the list can hold fewer than 20.
            var itemstoload = PlaylistController.AllSongsPlaylistItems.OrderByDescending(item => item.LastPlayedTime).ToList().Take(20);

            PlaylistItems.Clear();

            foreach (var item in itemstoload)
            {
                if(item.LastPlayedTime!=default)
                {
                    PlaylistItems.Add(item);
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        private void Init()
        {
            LoadPlaylist();
        }

        private void Playlist_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                var selector = (ListView)sender;

                if (selector.SelectedIndex != -1)
                {
                    var item = ((PlaylistModel)selector.SelectedItem);

                    DialogResult Result = _dialogService.ShowDialog(Loc.LocStrings.DeleteSongMessage, DialogBoxButtons.PrimarySecondary, Loc.LocStrings.DeleteSongText);
                    if (Result == DialogResult.Primary)
                    {
                        //First delete in all songs and all songs unique playlist
                        PlaylistController.DeleteItem(item);

                        //Get all items that have the same source location

                        var itemstoremove = new ObservableCollection<PlaylistModel>();

                        // Matches on Source, so every recent entry for the same file goes. The
                        // matches are copied first because removing from PlaylistItems while
                        // enumerating the Where query would modify the collection being read.
                        foreach (var itemt in PlaylistItems.Where(i => i.Source == item.Source))
                        {
                            itemstoremove.Add(itemt);
                        }

                        //Remove all items with same location in the recently played playlist items
                        foreach (var itemtoremove in itemstoremove)
                        {
                            PlaylistItems.Remove(itemtoremove);
                        }

                        // Only when the deleted song is the selected one does the player move on.
                        // The current playing state is passed along, so a paused player is not
                        // started.
                        if (Foundation.Core.Settings.Default.PlayerData.SelectedSongId == item.Id)
                        {
                            if (Foundation.Core.Settings.Default.Player.IsPlayerPlaying)
                            {
                                BoomPlayer.Instance.PlayNext(PlayNow: true);
                            }
                            else
                            {
                                BoomPlayer.Instance.PlayNext(PlayNow: false);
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
                var item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
                PlayFile(item);
            }
        }
        
        /// <summary>
        /// PlayFile is the main method to play a song at a time.
        /// There are other ways to play songs like - Crossfade, Gapless and new boom next song methods, all these types are independent of this function.
        /// It sets up everything that is related to song loading, meaning - 
        /// 
        //  1. It sets loadsongcalltype as manual
        //  2. It sets the selected song and selected playlist type and name.
        //  3. calls the method to play the song once everything is setup.
        /// </summary>
        private void PlayFile(PlaylistModel item)
        {
            //step1
            BoomPlayer.Instance.LoadSongCallType = LoadSongFuncCallType.Manual;

            
            //step2
            Playlist.SelectedItem = item;
            // The type string and the empty user playlist name tell the player this list, not a
            // user playlist, is the source.
            Foundation.Core.Settings.Default.PlayerData.SelectedPlaylistType = "RecentlyPlayedPlaylist";
            Foundation.Core.Settings.Default.PlayerData.SelectedUserPlaylistName = "";

            // The index comes from the selection set just above, so that assignment must stay
            // first.
            BoomPlayer.Instance.PlayAndLoad(Instance.PlaylistItems, item, Playlist.SelectedIndex);
        }

        private void PlaylistItem_PlayButtonClick(object sender, System.EventArgs e)
        {
            var item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
            PlayFile(item);
        }
    }
}
