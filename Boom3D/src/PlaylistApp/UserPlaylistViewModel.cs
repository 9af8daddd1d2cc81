/*
 * Drives one user playlist. Init puts the instance in the static Instance, sets the playlist
 * title, loads that playlist through PlaylistController and builds the add commands, so the
 * commands are null until Init runs. Files picked one by one, or found by walking a folder, are
 * passed to PlaylistController.AddFile along with the current title on a thread-pool task while
 * BoomPlayer's loading grid is visible. Afterwards UserPlaylistItems is sorted, the grid is
 * hidden, a single error dialog appears if the flag was set, and the progress counters go back to
 * 0.
 */
using Boom3D.Helpers;
using Foundation.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.PlaylistApp
{
    public class UserPlaylistViewModel : NotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Overwritten by every Init, so it refers to the most recently initialized playlist.
        /// </summary>
        public static UserPlaylistViewModel Instance { get; set; }
        IDialogService _dialogService;

        private string userPlaylistTitle;
        public string UserPlaylistTitle
        {
            get => userPlaylistTitle;
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                userPlaylistTitle = value;
                OnPropertyChanged(nameof(UserPlaylistTitle));
            }
        }
        #endregion

        #region File and Folder selection Properties

        public ObservableCollection<string> SortingOptions { get; set; }


        public ICommand AddSongsCommand { get; private set; }
        public ICommand AddFoldersCommand { get; private set; }

        #endregion

        public UserPlaylistViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }
        public void Init(string PlaylistTitle, bool LoadWholePage = true)
        {
            Instance = this;

            SortingOptions = new ObservableCollection<string>() {
                                                Loc.LocStrings.AlbumText,
                                                Loc.LocStrings.AlphabeticalText,
                                                Loc.LocStrings.ArtistText,
                                                Loc.LocStrings.TimelyText,
                                                Loc.LocStrings.RecentText
            };
            // The title is set before loading and before any import, because AddFile reads
            // UserPlaylistTitle to choose which playlist receives each file.
            UserPlaylistTitle = PlaylistTitle;
            PlaylistController.LoadUserPlaylist(UserPlaylistTitle);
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
            // Starts in the user's Music folder; a cancelled picker adds nothing.
            folderBrowserDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            if (folderBrowserDialog.ShowDialog() == true)
            {
                string FolderName = folderBrowserDialog.FolderName;
                AddFolderContents(FolderName);
            }
        }
        public async void AddFolderContents(string FolderName)
        {
            // Throws for a missing path. Only a directory goes on, and a plain file path returns
            // with no change.
            FileAttributes attr = File.GetAttributes(FolderName);
            bool ShowDialog = false;
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
            {
                var folderTask = Task.Run(() =>
                {
                    // The lazy enumeration has no count up front, so the total is set to 1 and
                    // reset to 0 at the end.
                    BoomPlayer.Instance.TotalFilesCount = 1;
                    // Recurses through subfolders and skips those that deny access; with
                    // AttributesToSkip 0 it includes hidden and system files. The case-insensitive
                    // extension test keeps, for example, Track.FLAC and drops notes.txt.
                    IEnumerable<string> Files = Directory.EnumerateFiles(FolderName, "*.*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, MatchType = MatchType.Win32, AttributesToSkip = 0 })
                    .Where(f => f.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".m4a", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".flac", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".aac", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".wma", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".mov", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".avi", StringComparison.OrdinalIgnoreCase));
                    foreach (var file in Files)
                    {
                        try
                        {
                            // Each path is added under the title that is current when this call is
                            // made.
                            PlaylistController.AddFile(file, UserPlaylistTitle);
                        }
                        catch (Exception)
                        {
                            ShowDialog = true;
                        }
                    }
                    return true;
                });
                BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Visible;
                await folderTask;

                // Sorts this playlist's items rather than the library-wide UniquePlaylistItems.
                PlaylistController.SortPlaylist(PlaylistController.UserPlaylistItems);
                BoomPlayer.Instance.ShowIsCorrupt = true;
                BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Collapsed;
                if (ShowDialog)
                {
                    _dialogService.ShowDialog(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary);
                    ShowDialog = false;
                }

                folderTask?.Dispose();
                BoomPlayer.Instance.TotalFilesCount = 0;
                BoomPlayer.Instance.FilesAddedCount = 0;
            }
        }
        private void AddSongs(object obj)
        {
            // Allows several files at once, filtered to the same nine extensions as the folder
            // import.
            OpenFileDialog UserPlaylistItemOpenFileDialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "Audio files (*.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi)| *.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi"
            };
            if (UserPlaylistItemOpenFileDialog.ShowDialog() == true)
            {
                AddFiles(UserPlaylistItemOpenFileDialog.FileNames);
            }
        }
        public async void AddFiles(string[] FileNames)
        {
            bool ShowDialog = false;

            var songsTask = Task.Run(async () =>
            {
                // The exact total is known here from the array length.
                BoomPlayer.Instance.TotalFilesCount = FileNames.Length;
                foreach (var file in FileNames)
                {
                    try
                    {
                        // Files are awaited one at a time in the order given; a file that throws
                        // sets the flag, and the loop continues.
                        await PlaylistController.AddFile(file, UserPlaylistTitle);
                    }
                    catch (Exception)
                    {
                        ShowDialog = true;
                    }
                }
                FileNames = null;
                return true;
            });
            BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Visible;
            await songsTask;

            PlaylistController.SortPlaylist(PlaylistController.UserPlaylistItems);
            BoomPlayer.Instance.ShowIsCorrupt = true;
            BoomPlayer.Instance.DBLoadingGrid.Visibility = Visibility.Collapsed;
            // One dialog covers the batch, however many files failed.
            if (ShowDialog)
            {
                _dialogService.ShowDialog(Loc.LocStrings.CorruptFileMessage, DialogBoxButtons.Primary);
                ShowDialog = false;
            }

            songsTask?.Dispose();
            BoomPlayer.Instance.TotalFilesCount = 0;
            BoomPlayer.Instance.FilesAddedCount = 0;
        }
    }
}
