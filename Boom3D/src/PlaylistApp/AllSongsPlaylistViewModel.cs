/*
 * Imports audio and video files into the library of all songs, and orders playlists by the saved
 * sort choice. Init puts the instance in the static Instance, fills the sort labels and builds
 * both add commands, so it must run before either command is bound. Each command opens a system
 * picker and passes the chosen paths to AddFiles or AddFolderContents. Those methods call
 * PlaylistController.AddFile for each path on a thread-pool task while the BoomPlayer loading grid
 * is visible, then sort UniquePlaylistItems, hide the grid and show a single error dialog if any
 * file threw. RenamePlaylist rewrites the playlist list stored on each song.
 */
using Boom3D.PlaylistApp.Data;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.PlaylistApp
{
    class AllSongsPlaylistViewModel
    {
        #region Properties
        /// <summary>
        /// Set by Init, not by the constructor, so it stays null until some instance's Init has
        /// run; a later Init replaces it.
        /// </summary>
        public static AllSongsPlaylistViewModel Instance = null;
        AllSongsPlaylist AllSongsPage;
        IDialogService _dialogService;
        #endregion

        #region File and Folder selection Properties

        public ObservableCollection<string> SortingOptions { get; set; }
        public DateTime TotalTimeSpan { get; set; }

        public ICommand AddSongsCommand { get; private set; }
        public ICommand AddFoldersCommand { get; private set; }

        #endregion

        public AllSongsPlaylistViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }
        public void Init(Page page, bool LoadWholePage = true)
        {
            Instance = this;

            // Display labels for the sort choices; OrderPlaylist reads the chosen index from
            // settings, not from this list.
            SortingOptions = new ObservableCollection<string>() {
                                                Loc.LocStrings.AlbumText,
                                                Loc.LocStrings.AlphabeticalText,
                                                Loc.LocStrings.ArtistText,
                                                Loc.LocStrings.TimelyText,
                                                Loc.LocStrings.RecentText
            };
            // Throws InvalidCastException when the page is of any other type.
            AllSongsPage = (AllSongsPlaylist)page;
            InitCommands();
        }

        private void InitCommands()
        {
            AddSongsCommand = new RelayCommand(AddSongs);
            AddFoldersCommand = new RelayCommand(AddFolders);
        }
        private void AddFolders(object obj)
        {
            OpenFolderDialog folderBrowserDialog = new OpenFolderDialog();
            // The picker starts in the user's Music folder; cancelling it leaves everything
            // unchanged.
            folderBrowserDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            if (folderBrowserDialog.ShowDialog() == true)
            {
                string FolderName = folderBrowserDialog.FolderName;
                AddFolderContents(FolderName);
            }
        }
        public async void AddFolderContents(string FolderName)
        {
            // GetAttributes throws for a path that does not exist; because the method is async
            // void, that exception reaches the caller's synchronization context rather than a
            // returned task. A plain file path passes this call and is then ignored by the
            // directory test.
            FileAttributes attr = File.GetAttributes(FolderName);
            bool ShowDialog = false;
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
            {
                var folderTask = Task.Run(async () =>
                {
                    // The lazy enumeration gives no count up front, so the total is set to 1 here
                    // and reset to 0 after the import.
                    BoomPlayer.Instance.TotalFilesCount = 1;
                    // Walks every subfolder and skips folders that deny access; with
                    // AttributesToSkip 0 it also returns hidden and system files. The Win32
                    // pattern "*.*" matches every name, so only the case-insensitive extension
                    // list decides: Song.MP3 is kept and cover.jpg is dropped.
                    IEnumerable<string> Files = Directory.EnumerateFiles(FolderName, "*.*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, MatchType = MatchType.Win32, AttributesToSkip = 0 })
                    .Where(f => new[] { ".mp3", ".m4a", ".flac", ".aac", ".wav", ".mp4", ".wma", ".mov", ".avi" }.Any(ext => f.EndsWith(ext, StringComparison.OrdinalIgnoreCase)));
                    foreach (var file in Files)
                    {
                        try
                        {
                            // A failure on one file sets the flag and the loop moves on, so one
                            // bad file does not stop the rest of the folder.
                            await PlaylistController.AddFile(file);
                        }
                        catch (Exception)
                        {
                            ShowDialog = true;
                        }
                    }
                    return true;
                });
                // The grid is shown after the task has started. When this is called from the UI
                // thread, the await returns control there, and the steps below run once every file
                // has been processed.
                BoomPlayer.Instance.DBLoadingGrid.Visibility = System.Windows.Visibility.Visible;
                await folderTask;

                // Sorting runs once for the whole batch, not once per file.
                PlaylistController.SortPlaylist(PlaylistController.UniquePlaylistItems);
                BoomPlayer.Instance.ShowIsCorrupt = true;
                BoomPlayer.Instance.DBLoadingGrid.Visibility = System.Windows.Visibility.Collapsed;
                // One dialog covers the whole batch, however many files failed.
                if (ShowDialog)
                {
                    _dialogService.ShowDialog(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary);
                    ShowDialog = false;
                }

                folderTask?.Dispose();
                // Both counters go back to 0 so the next import starts counting from zero.
                BoomPlayer.Instance.TotalFilesCount = 0;
                BoomPlayer.Instance.FilesAddedCount = 0;
            }
        }
        private void AddSongs(object obj)
        {
            // Several files may be picked, and the filter lists the same nine extensions that the
            // folder import accepts.
            OpenFileDialog AllsongsOpenFileDialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "Audio files (*.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi)| *.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi"
            };
            if (AllsongsOpenFileDialog.ShowDialog() == true)
            {
                AddFiles(AllsongsOpenFileDialog.FileNames);
            }
        }
        /// <summary>
        /// Returns a new list ordered by the sort index saved in settings and leaves the source
        /// collection in its order. Album, Title and Artist sort ascending, while Time and
        /// AddedTime sort descending so the largest values come first. Any index outside the enum
        /// falls back to Title. LINQ ordering is stable, so items with equal keys keep their
        /// relative order.
        /// </summary>
        public static List<PlaylistModel> OrderPlaylist(ObservableCollection<PlaylistModel> boomPlaylist)
        {
            IEnumerable<PlaylistModel> orderedPlaylist;

            switch ((OrderBy)Foundation.Core.Settings.Default.Playlist.SortPlaylistSelectedIndex)
            {
                case OrderBy.Album:
                    {
                        orderedPlaylist = boomPlaylist.OrderBy(p => p.Album);
                    }
                    break;
                case OrderBy.Title:
                    {
                        orderedPlaylist = boomPlaylist.OrderBy(p => p.Title);
                    }
                    break;
                case OrderBy.Artist:
                    {
                        orderedPlaylist = boomPlaylist.OrderBy(p => p.Artist);
                    }
                    break;
                case OrderBy.Time:
                    {
                        orderedPlaylist = boomPlaylist.OrderByDescending(p => p.Time);
                    }
                    break;
                case OrderBy.AddedTime:
                    {
                        orderedPlaylist = boomPlaylist.OrderByDescending(p => p.AddedTime);
                    }
                    break;
                default:
                    {
                        orderedPlaylist = boomPlaylist.OrderBy(p => p.Title);
                    }
                    break;
            }
            return orderedPlaylist.ToList();
        }
        public async void AddFiles(string[] FileNames)
        {
            bool ShowDialog = false;

            var songsTask = Task.Run(async () =>
            {
                // Unlike the folder import, the exact total is known here from the array length.
                BoomPlayer.Instance.TotalFilesCount = FileNames.Length;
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
            BoomPlayer.Instance.DBLoadingGrid.Visibility = System.Windows.Visibility.Visible;
            await songsTask;

            PlaylistController.SortPlaylist(PlaylistController.UniquePlaylistItems);
            BoomPlayer.Instance.ShowIsCorrupt = true;
            BoomPlayer.Instance.DBLoadingGrid.Visibility = System.Windows.Visibility.Collapsed;
            if (ShowDialog)
            {
                _dialogService.ShowDialog(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary);
                ShowDialog = false;
            }

            songsTask?.Dispose();
            BoomPlayer.Instance.TotalFilesCount = 0;
            BoomPlayer.Instance.FilesAddedCount = 0;
        }

        internal void RenamePlaylist(string oldTitle, string newTitle)
        {
            foreach (PlaylistModel song in PlaylistController.AllSongsPlaylistItems)
            {
                // Contains is only a substring test, so "Old" also matches "Older". The delimited
                // replace below decides which title really changes.
                if (song.PlaylistContainer.Contains(oldTitle))
                {
                    // PlaylistContainer holds '$'-separated titles. The added leading '$' lets the
                    // first title match the delimited pattern too, and Substring(1) removes it
                    // again. Example: "Rock$Old$" becomes "$Rock$Old$", then "$Rock$New$", then
                    // "Rock$New$". An entry "Older" is left alone because the pattern needs '$' on
                    // both sides.
                    song.PlaylistContainer = ("$" + song.PlaylistContainer).Replace("$" + oldTitle + "$", "$" + newTitle + "$").Substring(1);
                    // Persists the value for each song that passed the substring test.
                    PlaylistDataAccess.UpdatePlaylistContainerValueInPlaylist(song);
                }
            }
        }
    }
}
