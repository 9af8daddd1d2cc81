/*
 * Provides the commands behind the per-song actions in playlist and queue views, such as queueing,
 * pausing, deleting and removing a song. Every command is built once in the constructor of the
 * shared Instance. That instance is created at type initialization with the dialog service from
 * ServiceProvider, so the service must be registered before Instance is first read. Commands
 * reached from list rows receive an object array holding the item and its PlaylistDisplayType, and
 * the others receive the PlaylistModel itself. Changes go to BoomPlayer's in-memory lists and to
 * the data-access classes that store them.
 */
using Boom3D.Controls;
using Boom3D.Helpers;
using Boom3D.PlaylistApp.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D.PlaylistApp
{
    public class PlaylistItemViewModel
    {
        #region Properties
        /// <summary>
        /// Views share this one instance; the public constructor can still create others with a
        /// different dialog service.
        /// </summary>
        public static PlaylistItemViewModel Instance { get; } = new PlaylistItemViewModel(ServiceProvider.Get<IDialogService>());
        IDialogService _dialogService;

        #endregion

        #region File and Folder selection Properties

        /// <summary>
        /// Static and filled once, so the labels are the localized strings as they were at type
        /// initialization.
        /// </summary>
        public static ObservableCollection<string> SortingOptions = new ObservableCollection<string>() {
                                                Loc.LocStrings.AlbumText,
                                                Loc.LocStrings.AlphabeticalText,
                                                Loc.LocStrings.ArtistText,
                                                Loc.LocStrings.TimelyText,
                                                Loc.LocStrings.RecentText
        };


        public ICommand PlayNextCommand { get; set; }
        public ICommand AddToUpNextCommand { get; set; }
        public ICommand CreateNewPlaylistCommand { get; set; }
        public ICommand ShowSourceFileCommand { get; set; }
        public ICommand RemoveFromPlaylistCommand { get; set; }
        public ICommand DeleteFromLibraryCommand { get; set; }
        public ICommand PauseCommand { get; set; }
        public ICommand MoreOptionsCommand { get; set; }
        public ICommand RemoveFromQueueCommand { get; set; }

        #endregion

        public PlaylistItemViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;

            PlayNextCommand = new RelayCommand(PlayNext);
            AddToUpNextCommand = new RelayCommand(AddToUpNext);
            CreateNewPlaylistCommand = new RelayCommand(CreateNewPlaylist);
            ShowSourceFileCommand = new RelayCommand(ShowSourceFile);
            RemoveFromPlaylistCommand = new RelayCommand(RemoveFromPlaylist);
            DeleteFromLibraryCommand = new RelayCommand(DeleteFromLibrary);
            PauseCommand = new RelayCommand(PauseSong);
            MoreOptionsCommand = new RelayCommand(MoreOptions);
            RemoveFromQueueCommand = new RelayCommand(RemoveFromQueue);
        }

        /// <summary>
        /// Expects an object array of the item and its PlaylistDisplayType; any other display type
        /// leaves both queues untouched.
        /// </summary>
        private void RemoveFromQueue(object obj)
        {
            object[] args = (object[])obj;
            PlaylistDisplayType displayType = (PlaylistDisplayType)args[1];
            if (displayType == PlaylistDisplayType.UpNextQueueItem)
            {
                UpNextBoomPlaylistModel selectedListViewSong = (UpNextBoomPlaylistModel)args[0];
                // Removes by the stored PlaylistIndex, so that index must match the item's current
                // position in UpNextPlaylist.
                BoomPlayer.Instance.UpNextPlaylist.RemoveAt(selectedListViewSong.PlaylistIndex);
                BoomPlayer.Instance.ResetAndReloadUpNextPlaylist();
            }
            else if (displayType == PlaylistDisplayType.QueueItem)
            {
                PlaylistModel selectedListViewSong = (PlaylistModel)args[0];
                // The flag is cleared and saved before the in-memory removal, so the stored row no
                // longer marks the song as queued.
                selectedListViewSong.IsNextFrom = false;
                PlaylistDataAccess.UpdateIsNextFromValueInPlaylist(selectedListViewSong);
                BoomPlayer.Instance.NextFromPlaylist.Remove(selectedListViewSong);
            }
        }

        private void MoreOptions(object obj)
        {
            object[] args = (object[])obj;
            // Selecting the row before reading its DataContext keeps the list selection on the
            // song whose options are being opened.
            ListViewItem sender = (ListViewItem)args[0];
            sender.IsSelected = true;
            PlaylistModel selectedListViewSong = (PlaylistModel)sender.DataContext;
            // Casting both sides to int compares the same values as comparing the enums; for any
            // other display type only the selection changes.
            if ((int)(PlaylistDisplayType)args[1] == (int)PlaylistDisplayType.Container)
            {
                LibraryContainer.Instance.LoadViewInPlaylistContainer(selectedListViewSong);
            }
        }

        private void PauseSong(object obj)
        {
            // Clears the playing flag on both the row's model and BoomPlayer's current media,
            // which may be separate objects. It also clears the two player flags in settings so
            // that the stored state shows nothing playing.
            var selectedListViewSong = (PlaylistModel)obj;
            selectedListViewSong.CurrentlyPlaying = false;
            BoomPlayer.Instance.PauseMPlayer();
            PlaylistDataAccess.UpdateCurrentlyPlayingValueInPlaylist(selectedListViewSong);
            Foundation.Core.Settings.Default.Player.IsPlayerPlaying = false;
            Foundation.Core.Settings.Default.Player.IsMediaPlaying = false;
            BoomPlayer.Instance.CurrentlyPlayingMedia.CurrentlyPlaying = false;
        }

        private void DeleteFromLibrary(object obj)
        {
            // Nothing happens unless the user picks the primary button in the confirmation dialog.
            if (_dialogService.ShowDialog(Loc.LocStrings.DeleteSongMessage, DialogBoxButtons.PrimarySecondary, Loc.LocStrings.DeleteSongText) == DialogResult.Primary)
            {
                int deleteResult = PlaylistController.DeleteItem((PlaylistModel)((object[])obj)[0]);
                // Only a result of 1 from DeleteItem counts as a completed delete; any other value
                // skips the index update.
                if (deleteResult == 1)
                {
                    if (BoomPlayer.Instance.CurrentlyPlayingMedia != null)
                    {
                        // Finds the playing song's position again by Id. Example: if it is now
                        // found at 4, selectedSongIndex becomes 4 and PreviousSongIndex 3. If no
                        // entry has that Id, FirstOrDefault gives null and IndexOf returns -1
                        // (assuming no null entries), so PreviousSongIndex becomes -2.
                        BoomPlayer.Instance.selectedSongIndex = BoomPlayer.Instance.CurrentlyPlayingPlaylist.IndexOf(BoomPlayer.Instance.CurrentlyPlayingPlaylist.Where(i => i.Id == BoomPlayer.Instance.CurrentlyPlayingMedia.Id).FirstOrDefault());
                        Foundation.Core.Settings.Default.Player.PreviousSongIndex = BoomPlayer.Instance.selectedSongIndex - 1;
                    }
                }
            }
        }

        private void RemoveFromPlaylist(object obj)
        {
            if (_dialogService.ShowDialog(Loc.LocStrings.DeleteSongFromPlaylistMessage, DialogBoxButtons.PrimarySecondary, Loc.LocStrings.RemoveThisSongText) == DialogResult.Primary)
            {
                // Runs only after confirmation, and removes args[0] from the user playlist, not
                // from the library.
                PlaylistController.RemoveItemFromUserPlaylist((PlaylistModel)((object[])obj)[0]);
            }
        }

        private void ShowSourceFile(object obj)
        {
            // Takes the PlaylistModel directly rather than an object array, and opens Explorer at
            // its Source path.
            ShowSelectedInExplorer.OpenFileInExplorer(((PlaylistModel)obj).Source);
        }

        private void CreateNewPlaylist(object obj)
        {
            PlaylistModel selectedListViewSong = (PlaylistModel)obj;
            // Starts the new-playlist flow with no argument, then records the song on
            // LibraryContainer as the item to put into the playlist being created.
            LibraryContainer.Instance.CreateNewPlaylist(null);
            LibraryContainer.Instance.ItemToAddInNewPlaylist = selectedListViewSong;
        }

        private void AddToUpNext(object obj)
        {
            PlaylistModel selectedListViewSong = (PlaylistModel)obj;
            // A separate queue entry is built from the row's values. CurrentlyPlaying starts
            // false, and PlaylistIndex is -1 until the entry has a place in the queue.
            UpNextBoomPlaylistModel tempUpNextItem = new UpNextBoomPlaylistModel
            {
                Id = selectedListViewSong.Id,
                Source = selectedListViewSong.Source,
                Title = selectedListViewSong.Title,
                Artist = selectedListViewSong.Artist,
                AlbumArt = selectedListViewSong.AlbumArt,
                Year = selectedListViewSong.Year,
                AddedTime = selectedListViewSong.AddedTime,
                Time = selectedListViewSong.Time,
                CurrentlyPlaying = false,
                LastPlayedTime = selectedListViewSong.LastPlayedTime,
                PlayCount = selectedListViewSong.PlayCount,
                PlaylistContainer = selectedListViewSong.PlaylistContainer,
                PlaylistIndex = -1,
            };

            // Appended at the end, so it plays after everything already queued.
            BoomPlayer.Instance.UpNextPlaylist.Add(tempUpNextItem);

            // The index comes from the first queue entry with the same Id and PlaylistContainer,
            // and AddRow then stores the entry with that index.
            tempUpNextItem.PlaylistIndex = BoomPlayer.Instance.UpNextPlaylist.IndexOf(BoomPlayer.Instance.UpNextPlaylist.Where(i => i.Id == tempUpNextItem.Id && i.PlaylistContainer == tempUpNextItem.PlaylistContainer).FirstOrDefault());

            UpNextPlaylistDataAccess.Instance.AddRow(tempUpNextItem);
        }

        private void PlayNext(object obj)
        {
            PlaylistModel selectedListViewSong = (PlaylistModel)obj;
            UpNextBoomPlaylistModel tempUpNextItem = new UpNextBoomPlaylistModel
            {
                Id = selectedListViewSong.Id,
                Source = selectedListViewSong.Source,
                Title = selectedListViewSong.Title,
                Artist = selectedListViewSong.Artist,
                AlbumArt = selectedListViewSong.AlbumArt,
                Year = selectedListViewSong.Year,
                AddedTime = selectedListViewSong.AddedTime,
                Time = selectedListViewSong.Time,
                CurrentlyPlaying = false,
                LastPlayedTime = selectedListViewSong.LastPlayedTime,
                PlayCount = selectedListViewSong.PlayCount,
                PlaylistContainer = selectedListViewSong.PlaylistContainer,
                PlaylistIndex = -1,
            };

            // Inserted at position 0 so it comes before every queued song. Unlike AddToUpNext, no
            // PlaylistIndex is computed and AddRow is not called; the reordered queue is passed to
            // ResetAndReloadUpNextPlaylist instead.
            BoomPlayer.Instance.UpNextPlaylist.Insert(0, tempUpNextItem);

            BoomPlayer.Instance.ResetAndReloadUpNextPlaylist();
        }
    }
}
