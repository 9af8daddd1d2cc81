/*
 * Shows the library's full song list, lets the user sort it, add songs by dragging files or
 * folders onto it, delete a song with the Delete key, and play a song by double-click or its play
 * button. A lazily created single page shares one static view model with its static sort handler.
 * Dropped items are added on a background task while a loading grid is shown. The list is then
 * re-sorted, FileLoaded is raised, one dialog reports any file that failed, and the player's file
 * counters are reset.
 */
using Boom3D.Controls;
using Boom3D.RadioApp;
using Foundation.Core;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.PlaylistApp
{
    /// <summary>
    /// Interaction logic for AllSongsPlaylist.xaml
    /// </summary>
    public partial class AllSongsPlaylist : Page
    {
        private IDialogService _dialogService;

        /// <summary>
        /// Static so the static sort callbacks can reach it; it is first set while the sort
        /// property's default is computed and set again by each constructor.
        /// </summary>
        internal static AllSongsPlaylistViewModel AllSongsVM;
        public event RoutedEventHandler FileLoaded;


        /// <summary>
        /// The default value is computed once, when the type's static fields are initialized and
        /// before any page exists, so the view model's first Init call comes from
        /// GetFirstSortingOption, not from the constructor.
        /// </summary>
        public static readonly DependencyProperty SortPlaylistSelectedItemProperty = DependencyProperty.Register(nameof(SortPlaylistSelectedItem), typeof(string), typeof(AllSongsPlaylist), new PropertyMetadata(GetFirstSortingOption(), OnSortPlaylistSelectedItemChanged));
        
        private static AllSongsPlaylist _instance;
        /// <summary>
        /// The first read builds the page; every later read returns that same page.
        /// </summary>
        public static AllSongsPlaylist Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AllSongsPlaylist();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Reading index 0 requires SortingOptions to hold at least one entry once Init(null,
        /// false) has run.
        /// </summary>
        public static string GetFirstSortingOption()
        {
            AllSongsVM = ServiceProvider.Get<AllSongsPlaylistViewModel>();
            AllSongsVM.Init(null, false);
            return AllSongsVM.SortingOptions[0];
        }

        public AllSongsPlaylist()
        {
            InitializeComponent();
   
            _dialogService = ServiceProvider.Get<IDialogService>();
            AllSongsVM = ServiceProvider.Get<AllSongsPlaylistViewModel>();
            // Unlike the static default path, this call passes the page itself and true.
            AllSongsVM.Init(this, true);
            DataContext = AllSongsVM;
            Init();
        }

        public string SortPlaylistSelectedItem
        {
            get { return (string)GetValue(SortPlaylistSelectedItemProperty); }
            set { SetValue(SortPlaylistSelectedItemProperty, value); }
        }

        private static void OnSortPlaylistSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored, so clearing the selection keeps the last saved sort index
            // and order.
            if (e.NewValue == null)
            {
                return;
            }

            OnSortPlaylistSelectedItemChanged(e.NewValue.ToString());
        }

        private static void OnSortPlaylistSelectedItemChanged(string newValue)
        {
            // Stores the option's position, e.g. options "A","B" and choosing "B" saves 1; a
            // string not in the list saves -1. The shared unique list is then re-sorted.
            Settings.Default.Playlist.SortPlaylistSelectedIndex = AllSongsVM.SortingOptions.IndexOf(newValue);
            PlaylistController.SortPlaylist(PlaylistController.UniquePlaylistItems);
        }

        private async void Grid_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Acts only when the drag carries a data payload.
            if (e.Data != null)
            {
                await DragAndDropToAllSongs(sender, e);
            }
        }

        public async Task DragAndDropToAllSongs(object sender, System.Windows.DragEventArgs e)
        {
            // Set by the background loop and by the await's catch, then read once the task has
            // finished.
            bool ShowDialog = false;

            // Null when the drop carries no file list; the task then returns at once, but the
            // sort, FileLoaded and counter reset below still run.
            var fileList = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

            var task = Task.Run(() =>
            {

                if (fileList == null)
                    return;

                // Counts top-level dropped items, so a folder counts as one however many files it
                // holds.
                BoomPlayer.Instance.TotalFilesCount = fileList.Length;

                foreach (var itemPath in fileList)
                {
                    // Folders are walked recursively. This suffix test ignores case, like the
                    // test for single files below.
                    if ((File.GetAttributes(itemPath) & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        // The whole path is lowercased before the suffix test, so "Track.MP3"
                        // matches as "track.mp3".
                        foreach (string file in Directory.EnumerateFiles(itemPath, "*.*", SearchOption.AllDirectories)
                            .Where(path => path.ToLower() is var f && (
                            f.EndsWith(".mp3") ||
                            f.EndsWith(".m4a") ||
                            f.EndsWith(".flac") ||
                            f.EndsWith(".aac") ||
                            f.EndsWith(".wav") ||
                            f.EndsWith(".mp4") ||
                            f.EndsWith(".wma") ||
                            f.EndsWith(".mov") ||
                            f.EndsWith(".avi"))))
                        {
                            // Each file has its own try, so one bad file flags the dialog without
                            // stopping the rest.
                            try
                            {
                                PlaylistController.AddFile(file, null);
                            }
                            catch (Exception)
                            {
                                ShowDialog = true;
                            }
                        }
                    }
                    else
                    {
                        // Files with other extensions are skipped without any message.
                        var fileExtension = Path.GetExtension(itemPath).ToLower();

                        if (fileExtension == ".mp3" ||
                            fileExtension == ".m4a" ||
                            fileExtension == ".flac" ||
                            fileExtension == ".aac" ||
                            fileExtension == ".wav" ||
                            fileExtension == ".mp4" ||
                            fileExtension == ".wma" ||
                            fileExtension == ".mov" ||
                            fileExtension == ".avi")
                        {
                            try
                            {
                                PlaylistController.AddFile(itemPath, null);
                            }
                            catch (Exception)
                            {
                                ShowDialog = true;
                            }
                        }
                    }
                }
            });

            // Task.Run has already started the work, so the loading grid appears while files are
            // being added.
            BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Visible;
            // An exception that escapes the loop, such as from reading a path's attributes, ends
            // the batch; files added before it stay added.
            try { await task; } catch (Exception) { ShowDialog = true; }
            // Sorting after all additions places the new songs by the current sort option.
            PlaylistController.SortPlaylist(PlaylistController.UniquePlaylistItems);
            FileLoaded?.Invoke(sender, null);
            BoomPlayer.Instance.ShowIsCorrupt = true;
            BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Collapsed;

            if (ShowDialog)
            {
                _dialogService.ShowDialog(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary, "", "", "Ok", "Cancel", "Close");
                ShowDialog = false;
            }

            // The task has completed by this point, so it can be disposed.
            task.Dispose();
            // Resetting both counters leaves them at zero for the next drop.
            BoomPlayer.Instance.TotalFilesCount = 0;
            BoomPlayer.Instance.FilesAddedCount = 0;
        }

        private void Playlist_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ListView lv = sender as ListView;
                if (lv.SelectedIndex != -1)
                {
                    PlaylistModel pItem = (PlaylistModel)lv.SelectedItem;
                    // Nothing is deleted unless the confirmation returns Ok.
                    DialogResult res = _dialogService.ShowDialog(Loc.LocStrings.DeleteSongMessage, DialogBoxButtons.PrimarySecondary, Loc.LocStrings.DeleteSongText, "", "Ok", "Cancel", "Close");

                    if (res == DialogResult.Ok)
                    {
                        PlaylistController.DeleteItem(pItem);

                        // When the deleted song was the selected one, playback moves on; the first
                        // argument is true only if the player was playing.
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

        private void AllSongsPlaylistPage_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Init()
        {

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

            // Records the source as the view model's type name and clears the user playlist name,
            // since this is not a user playlist.
            Settings.Default.PlayerData.SelectedPlaylistType = nameof(AllSongsPlaylistViewModel);
            Settings.Default.PlayerData.SelectedUserPlaylistName = "";

            BoomPlayer.Instance.PlayAndLoad(PlaylistController.UniquePlaylistItems, item, Playlist.SelectedIndex);
        }

        /// <summary>
        /// Raised by a PlaylistItem row's play button; the row is the sender.
        /// </summary>
        private void PlaylistItem_PlayButtonClick(object sender, EventArgs e)
        {
            PlaylistModel item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
            PlayFile(item);
        }
    }
}
