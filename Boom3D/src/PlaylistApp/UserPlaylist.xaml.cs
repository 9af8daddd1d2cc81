/*
 * Page for one user playlist. Its data context is a UserPlaylistViewModel from ServiceProvider,
 * kept in a static field that the static sort handlers also use. Choosing a sort option stores its
 * position in settings and re-sorts PlaylistController.UserPlaylistItems. Dropped files and
 * folders are added on a background task while a loading grid is shown. Delete removes the
 * selected song after confirmation, and playing a song records this playlist in settings before
 * handing it to BoomPlayer.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Runtime.CompilerServices;
using Boom3D;
using Boom3D.Data;

namespace Boom3D.PlaylistApp
{
    /// <summary>
    /// Interaction logic for UserPlaylist.xaml
    /// </summary>
    public partial class UserPlaylist : Page
    {
        /// <summary>
        /// Raised after a drop is processed and the list re-sorted, with the drop's sender and null
        /// arguments.
        /// </summary>
        public event RoutedEventHandler FileLoaded;
        private readonly string UserPlaylistName;
        private IDialogService _dialogService;


        /// <summary>
        /// Static so the static change handlers can reach it. The constructor and
        /// GetFirstSortingOption each reassign it, so it holds the view model from the latest call.
        /// </summary>
        public static UserPlaylistViewModel userPlaylistVM;


        /// <summary>
        /// The default comes from GetFirstSortingOption, which runs when this static field is
        /// initialized, before any page is constructed.
        /// </summary>
        public static readonly DependencyProperty SortPlaylistSelectedItemProperty =
    DependencyProperty.Register(nameof(SortPlaylistSelectedItem), typeof(string), typeof(UserPlaylist),
        new PropertyMetadata(GetFirstSortingOption(), OnSortPlaylistSelectedItemChanged));

        public UserPlaylist(string title)
        {
            InitializeComponent();
            UserPlaylistName = title;
            _dialogService = ServiceProvider.Get<IDialogService>();
            userPlaylistVM = ServiceProvider.Get<UserPlaylistViewModel>();
            userPlaylistVM.Init(title,true);
            this.DataContext = userPlaylistVM;

        }

        private static UserPlaylist instance;
        internal static UserPlaylist GetInstance(string title)
        {
            // The cached page is reused only for the same title. Opening "A", then "B", then "A"
            // builds three pages.
            if (instance == null || instance.UserPlaylistName != title)
            {
                instance = new UserPlaylist(title);
            }
            return instance;
        }

        public string SortPlaylistSelectedItem
        {
            get { return (string)GetValue(SortPlaylistSelectedItemProperty); }
            set { SetValue(SortPlaylistSelectedItemProperty, value); }
        }

        private static void OnSortPlaylistSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // Null selections are ignored.
                OnSortPlaylistSelectedItemChanged((string)e.NewValue);
            }
        }

        private static void OnSortPlaylistSelectedItemChanged(string newValue)
        {
            //Update sort method
            Foundation.Core.Settings.Default.Playlist.SortPlaylistSelectedIndex = userPlaylistVM.SortingOptions.IndexOf(newValue);
            // Stores the option's position, e.g. 1 for the second entry, or -1 for text not in
            // SortingOptions. The setting is written before the re-sort.
            PlaylistController.SortPlaylist(PlaylistController.UserPlaylistItems);
        }

        public static string GetFirstSortingOption()
        {
            // Initializes the shared view model with no title and returns the first option, so
            // SortingOptions must not be empty.
            userPlaylistVM = ServiceProvider.Get<UserPlaylistViewModel>();
            userPlaylistVM.Init(null,false);
            return userPlaylistVM.SortingOptions[0];
        }
        /// <summary>
        /// Adds dropped audio and video files to this playlist, searching folders recursively. Any
        /// failure sets ShowDialog, so one corrupt-file message appears at the end.
        /// </summary>
        private async void Grid_Drop(object sender, DragEventArgs e)
        {
            bool ShowDialog;
            if (e.Data != null)
            {
                ShowDialog = false;
                var paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                var tasks = Task.Run(() =>
                {
                    if (paths == null)
                    {
                        return;
                    }

                    // Counts top-level dropped paths, so a folder counts as one however many files
                    // it holds.
                    BoomPlayer.Instance.TotalFilesCount = paths.Length;

                    foreach (var path in paths)
                    {
                        // If GetAttributes throws, e.g. for a path removed after the drop, the
                        // task faults and the exception is caught at the await.
                        if ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            //It's a Directory 
                            var Files = Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories)
                                   .Where(file =>
                                   {
                                       // Lower-casing makes the test case-insensitive, so SONG.MP3
                                       // is accepted.
                                       var f = file.ToLower();
                                       return f.EndsWith(".mp3") || f.EndsWith(".m4a") || f.EndsWith(".flac") || f.EndsWith(".aac") || f.EndsWith(".wav") || f.EndsWith(".mp4") || f.EndsWith(".wma") || f.EndsWith(".mov") || f.EndsWith(".avi");
                                   });

                            foreach (var dir_path in Files)
                            {
                                try
                                {
                                    // A failing file only sets the flag, and the loop goes on.
                                    PlaylistController.AddFile(dir_path, UserPlaylistName);
                                }
                                catch (Exception)
                                {
                                    ShowDialog = true;
                                }
                            }
                        }
                        else
                        {
                            //It's a File
                            string extension = Path.GetExtension(path).ToLower();
                            // Files with other extensions are skipped without setting ShowDialog.
                            if (extension == ".mp3" ||
                                extension == ".m4a" ||
                                extension == ".flac" ||
                                extension == ".aac" ||
                                extension == ".wav" ||
                                extension == ".mp4" ||
                                extension == ".wma" ||
                                extension == ".mov" ||
                                extension == ".avi")
                            {


                                try
                                {
                                    PlaylistController.AddFile(path, UserPlaylistName);
                                }
                                catch (Exception )
                                {
                                    ShowDialog = true;
                                }
                            }
                        }
                    }

                });
                BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Visible;
                // The await resumes on the UI thread, so the sort, event and visibility changes
                // below run there.
                try { await tasks; } catch (Exception) { ShowDialog = true; }
                PlaylistController.SortPlaylist(PlaylistController.UserPlaylistItems);
                FileLoaded?.Invoke(sender, null);


                BoomPlayer.Instance.ShowIsCorrupt = true;
                BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Hidden;
                
                if (ShowDialog == true)
                {
                    _dialogService.ShowDialog(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary);
                    ShowDialog = false;
                }

                // Disposing is allowed because the task has completed once the await returns.
                tasks.Dispose();
                BoomPlayer.Instance.TotalFilesCount = 0;
                BoomPlayer.Instance.FilesAddedCount = 0;
            }
        }

        /// <summary>
        /// With a selection, Delete asks for confirmation and then removes the song from this
        /// playlist only.
        /// </summary>
        private void Playlist_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                var selector = (ListView)sender;

                if (selector.SelectedIndex != -1)
                {
                    var item = ((PlaylistModel)selector.SelectedItem);

                    DialogResult Result = _dialogService.ShowDialog(Loc.LocStrings.DeleteSongFromPlaylistMessage, DialogBoxButtons.PrimarySecondary,Loc.LocStrings.RemoveThisSongText);
                    if (Result == DialogResult.Primary)
                    {
                        PlaylistController.RemoveItemFromUserPlaylist(item);
                    }
                }
            }
        }

        private void UserPlaylistPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Init()
        {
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
            // Both settings are written before PlayAndLoad runs.
            Foundation.Core.Settings.Default.PlayerData.SelectedUserPlaylistName = UserPlaylistName;
            Foundation.Core.Settings.Default.PlayerData.SelectedPlaylistType = "UserPlaylistViewModel";
           
            // SelectedIndex is read after the selection was set above, so it is item's index in
            // the ListView.
            BoomPlayer.Instance.PlayAndLoad(PlaylistController.UserPlaylistItems, item, Playlist.SelectedIndex);
        }

        private void PlaylistItem_PlayButtonClick(object sender, EventArgs e)
        {
            var item = (sender as PlaylistItem).PlaylistItemContent as PlaylistModel;
            PlayFile(item);
        }
    }
}
