/*
 * Keeps the song lists that the playlist views show in step with the playlist database, through
 * static methods that take command arguments and show confirmation dialogs. Most changes go to the
 * database first, and the in-memory collections are touched only when the call reports rows
 * affected. A track's membership in user playlists lives in its PlaylistContainer string, a run of
 * entries each ending in "$". Deletions also reach into BoomPlayer's NextFrom and UpNext queues
 * and its current song, and changes to the settings-held selection drive what plays next.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Boom3D.Data;
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.Playlist.EqualityComparers;
using Boom3D.PlaylistApp;
using Boom3D.PlaylistApp.Data;
using Boom3D.RadioApp;
using Foundation.Core;
using Loc;

#nullable enable

namespace Boom3D
{
    public class PlaylistController
    {
        private static PlaylistController? _instance;

        /// <summary>
        /// Created on the first read; the private constructor leaves this getter as the only way to
        /// get an instance, though every other member is static.
        /// </summary>
        public static PlaylistController Instance
        {
            get
            {
                _instance ??= new PlaylistController();

                return _instance;
            }
        }

        /// <summary>
        /// Gets every row AddItem stores, including each per-playlist copy, so one file can appear
        /// here more than once.
        /// </summary>
        public static readonly ObservableCollection<PlaylistModel> AllSongsPlaylistItems = new ObservableCollection<PlaylistModel>();
        /// <summary>
        /// Holds songs as judged by BoomPlaylistModelComparer, which AddItem consults before
        /// adding; DeleteItem removes the entry whose Source matches.
        /// </summary>
        public static readonly ObservableCollection<PlaylistModel> UniquePlaylistItems = new ObservableCollection<PlaylistModel>();
        /// <summary>
        /// Tracks of the user playlist loaded by LoadUserPlaylist; emptied or trimmed whenever a
        /// playlist or track it shows is removed.
        /// </summary>
        public static readonly ObservableCollection<PlaylistModel> UserPlaylistItems = new ObservableCollection<PlaylistModel>();
        /// <summary>
        /// The user playlists themselves; their Id and CustomPlaylistSortIndex values feed
        /// NewCustomPlaylistId and the reindexing in DeletePlaylist.
        /// </summary>
        public static readonly ObservableCollection<LibraryItem> CustomPlaylists = new ObservableCollection<LibraryItem>();

        /// <summary>
        /// One above the highest Id in CustomPlaylists (1 when there is none), so a new playlist
        /// never shares an Id with a loaded one even when deletions left gaps, e.g. 1, 2, 4 give 5.
        /// </summary>
        public static int NewCustomPlaylistId() => CustomPlaylists.Select(p => p.Id).DefaultIfEmpty().Max() + 1;

        private PlaylistController()
        {

        }

        /// <summary>
        /// Clears the selected Playlist.
        /// </summary>
        /// <param name="obj">The object.</param>
        public static void ClearPlaylist(object obj)
        {
            // Only a Primary answer with a LibraryItem argument changes anything. Then the
            // playlist's "Title$" entries are stripped from every track's container, the shown
            // list is emptied and the player is told, but the playlist row itself stays.
            var dialog = new DialogBox(LocStrings.ClearPlaylistMessage, DialogBoxButtons.PrimarySecondary, LocStrings.ClearPlaylistText + "?");
            var dialogResult = dialog.ShowDialog();
            if (dialogResult == DialogBoxResult.Primary && obj is LibraryItem SelectedItem)
            {
                DeleteSongsFromPlaylist(SelectedItem.Title);
                UserPlaylistItems.Clear();
                BoomPlayer.Instance.CheckIfPlayingPlaylistIsDeleted(SelectedItem.Title);
            }
        }

        /// <summary>
        /// Deletes the playlist.
        /// </summary>
        /// <param name="obj">The object.</param>
        public static void DeletePlaylist(object obj)
        {
            // Needs a Primary answer and a LibraryItem argument; any other answer or argument
            // leaves everything as it was.
            var dialog = new DialogBox(LocStrings.DeletePlaylistMessage, DialogBoxButtons.PrimarySecondary, LocStrings.DeletePlaylistText + "?");
            var dialogResult = dialog.ShowDialog();

            if (dialogResult == DialogBoxResult.Primary && obj is LibraryItem SelectedItem)
            {
                // RemoveRow is keyed by title. When it removes no row, nothing in memory changes,
                // but the options index below is still reset.
                if (UserPlaylistDataAccess.Instance.RemoveRow(SelectedItem.Title) > 0)
                {
                    // Remove the Custom Playlist from the Controller
                    CustomPlaylists.Remove(CustomPlaylists.Where(item => item.Title == SelectedItem.Title).SingleOrDefault());

                    // Delete all the songs exists with this playlist name
                    DeleteSongsFromPlaylist(SelectedItem.Title);

                    // Update the CustomPlaylistSortIndex after the deletion
                    UserPlaylistDataAccess.Instance.UpdateCustomPlaylistSortIndexAfterDeletion(SelectedItem);

                    // Mirrors the database reindex in memory to close the gap left by the deleted
                    // playlist: with indices 0, 1, 2, 3 and the deleted one at 1, the others
                    // become 0, 1, 2.
                    foreach (var item in CustomPlaylists)
                    {
                        if (item.CustomPlaylistSortIndex > SelectedItem.CustomPlaylistSortIndex)
                        {
                            item.CustomPlaylistSortIndex -= 1;
                        }
                    }

                    // Check if the Current Playlist is Deleted
                    BoomPlayer.Instance.CheckIfPlayingPlaylistIsDeleted(SelectedItem.Title);

                }

                // Runs for every confirmed delete, whether or not a row was removed.
                Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = 0;
            }
        }

        public static void ClearAllSongs(object obj)
        {
            // obj must be a LibraryItem, since the direct cast throws InvalidCastException
            // otherwise; items whose Type is not DefaultPlaylist are ignored.
            var item = (LibraryItem)obj;

            if (item.Type == LibraryType.DefaultPlaylist)
            {
                DialogBoxResult dialogResult;

                // The All Songs list gets its own delete wording, and every other default playlist
                // gets the clear-playlist wording.
                if (item.Title == LocStrings.AllSongsText)
                {
                    var dialog = new DialogBox(LocStrings.DeleteSongMessage, DialogBoxButtons.PrimarySecondary, LocStrings.DeleteAllSongsText);
                    dialogResult = dialog.ShowDialog();
                }
                else
                {
                    var dialog = new DialogBox(LocStrings.ClearPlaylistMessage, DialogBoxButtons.PrimarySecondary, LocStrings.ClearPlaylistText + "?");
                    dialogResult = dialog.ShowDialog();
                }

                if (dialogResult == DialogBoxResult.Primary)
                {
                    if (item.Title == LocStrings.AllSongsText)
                    {
                        // Deletes every playlist row. The in-memory lists and the current song are
                        // reset only when the delete reports at least one row.
                        int count = DeleteSongsFromPlaylist(String.Empty, true);

                        if (count > 0)
                        {
                            AllSongsPlaylistItems.Clear();
                            UniquePlaylistItems.Clear();

                            if (UserPlaylistViewModel.Instance != null && UserPlaylistItems != null)
                            {
                                UserPlaylistItems.Clear();
                            }

                            BoomPlayer.Instance.ResetCurrentPlayingSong(String.Empty, true);

                        }
                    }
                    else if (item.Title == LocStrings.RecentlyAddedText)
                    {
                        // Clearing Recently Added deletes no songs. It resets AddedTime to
                        // DateTime.MinValue on every row, then mirrors that on both in-memory
                        // lists and empties the shown list.
                        int updatedCount = DataAccess.CUD("UPDATE BoomPlaylist SET AddedTime = ?", DateTime.MinValue);

                        if (updatedCount > 0)
                        {
                            RecentlyAddedPlaylist.Instance.PlaylistItems.Clear();

                            foreach (var PlaylistItem in AllSongsPlaylistItems)
                            {
                                PlaylistItem.AddedTime = DateTime.MinValue;
                            }

                            foreach (var PlaylistItem in UniquePlaylistItems)
                            {
                                PlaylistItem.AddedTime = DateTime.MinValue;
                            }
                        }
                    }
                    else if (item.Title == LocStrings.RecentlyPlayedText)
                    {
                        // Same pattern for Recently Played, resetting LastPlayedTime to
                        // DateTime.MinValue in the database and in memory.
                        int updatedCount = DataAccess.CUD("UPDATE BoomPlaylist SET LastPlayedTime = ?", DateTime.MinValue);

                        if (updatedCount > 0)
                        {
                            RecentlyPlayedPlaylist.Instance.PlaylistItems.Clear();

                            foreach (var PlaylistItem in AllSongsPlaylistItems)
                            {
                                PlaylistItem.LastPlayedTime = DateTime.MinValue;
                            }

                            foreach (var PlaylistItem in UniquePlaylistItems)
                            {
                                PlaylistItem.LastPlayedTime = DateTime.MinValue;
                            }
                        }
                    }
                    else if (item.Title == LocStrings.MostPlayedText)
                    {
                        // Same pattern for Most Played, setting PlayCount to 0 on every row and
                        // every in-memory entry.
                        int updatedCount = DataAccess.CUD("UPDATE BoomPlaylist SET PlayCount = ?", 0);

                        if (updatedCount > 0)
                        {
                            MostPlayedPlaylist.Instance.PlaylistItems.Clear();

                            foreach (var PlaylistItem in AllSongsPlaylistItems)
                            {
                                PlaylistItem.PlayCount = 0;
                            }

                            foreach (var PlaylistItem in UniquePlaylistItems)
                            {
                                PlaylistItem.PlayCount = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the file's tags through LibraryHelper and passes the model to AddItem, targeting
        /// the named user playlist when a title is given. FilesAddedCount rises even if AddItem
        /// then fails to store the row.
        /// </summary>
        public static async Task AddFile(string path, string? UserPlaylistTitle = null)
        {
            var model = await LibraryHelper.GetAudioFileInfo(path);

            // Nothing to add when the file info could not be read
            if (model == null) return;

            // Any exception code other than None shows the corrupt-file dialog and adds nothing.
            if (model.Exception == ExceptionCode.None)
            {
                // Add the item to database and ObervableCollection
                AddItem(model, UserPlaylistTitle);

                // Update the Files count after processing a file
                BoomPlayer.Instance.FilesAddedCount++;
            }
            else
            {
                var dialog = new DialogBox(LocStrings.CorruptFileMessage, DialogBoxButtons.Primary);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Returns 1 on success, and -1 on null input or when AddRow gives no positive id. The new
        /// row id is written into the stored model, not returned.
        /// </summary>
        public static int AddItem(PlaylistModel item, string? playlistName = null)
        {
            if (item is null) return -1;

            PlaylistModel newItem;

            // With a playlist name, a fresh copy is stored whose container holds only that
            // playlist and whose history is reset, so the same file gets a separate row per
            // playlist. Without a name, the given model itself is stored.
            if (playlistName != null)
            {
                newItem = new PlaylistModel()
                {
                    AddedTime = DateTime.Now,
                    Album = item.Album,
                    AlbumArt = item.AlbumArt,
                    Artist = item.Artist,
                    Comments = item.Comments,
                    CurrentlyPlaying = false,
                    Id = -1,
                    ImageArt40 = item.ImageArt40,
                    IsNextFrom = false,
                    IsUpNext = false,
                    LastPlayedTime = DateTime.MinValue,
                    Source = item.Source,
                    PlayCount = 0,
                    Time = item.Time,
                    PlaylistContainer = playlistName + "$",
                    Title = item.Title,
                    Year = item.Year
                };
            }
            else
                newItem = item;


            int id = PlaylistDataAccess.Instance.AddRow(newItem);

            if (id > 0)
            {
                newItem.Id = id;

                // AllSongs is changed on the calling thread, while the unique and user lists below
                // are changed through the UI dispatcher.
                AllSongsPlaylistItems.Add(newItem);

                if (!UniquePlaylistItems.Contains(newItem, new BoomPlaylistModelComparer()))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => UniquePlaylistItems.Add(newItem)));
                }

                if (playlistName != null)
                {
                    // The copy shows up at once only when the named playlist is the one open in
                    // UserPlaylistViewModel.
                    if (UserPlaylistViewModel.Instance != null && UserPlaylistViewModel.Instance.UserPlaylistTitle != null && UserPlaylistViewModel.Instance.UserPlaylistTitle == playlistName)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => UserPlaylistItems.Add(newItem)));
                    }
                }

                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Matches by Source, so every row for the same file leaves each list, not just the given
        /// instance.
        /// </summary>
        public static int DeleteItem(PlaylistModel item)
        {
            if (item is null) return -1;

            // When RemoveRow affects no rows, nothing in memory changes and -1 is returned.
            if (PlaylistDataAccess.Instance.RemoveRow(item) > 0)
            {
                // Matches are gathered first and removed afterwards, because removing from a
                // collection while its Where query is being enumerated throws
                // InvalidOperationException. The list is reused for each collection below.
                ObservableCollection<Object> itemsToBeRemoved = new ObservableCollection<object>();

                // 1. Remove All Songs
                foreach (var i in AllSongsPlaylistItems.Where(i => i.Source == item.Source))
                {
                    itemsToBeRemoved.Add(i);
                }

                foreach (var i in itemsToBeRemoved)
                {
                    AllSongsPlaylistItems.Remove((PlaylistModel)i);
                }

                // 2. Remove Unique Playlist Items
                UniquePlaylistItems.Remove(UniquePlaylistItems.Where(i => i.Source == item.Source).SingleOrDefault());


                // 3. Remove from User Playlist Items
                itemsToBeRemoved.Clear();

                foreach (var i in UserPlaylistItems.Where(i => i.Source == item.Source))
                {
                    itemsToBeRemoved.Add(i);
                }

                foreach (var i in itemsToBeRemoved)
                {
                    UserPlaylistItems.Remove((PlaylistModel)i);
                }


                // 4. Remove from Player Queue
                if (BoomPlayer.Instance.NextFromPlaylist != null && BoomPlayer.Instance.NextFromPlaylist.Count > 0)
                {
                    // The same collect-then-remove pattern takes the file out of the player's
                    // NextFrom queue, and then out of UpNext.
                    itemsToBeRemoved.Clear();

                    foreach (var i in BoomPlayer.Instance.NextFromPlaylist.Where(i => i.Source == item.Source))
                    {
                        itemsToBeRemoved.Add(i);
                    }

                    foreach (var i in itemsToBeRemoved)
                    {
                        BoomPlayer.Instance.NextFromPlaylist.Remove((PlaylistModel)i);
                    }
                }

                if (BoomPlayer.Instance.UpNextPlaylist != null && BoomPlayer.Instance.UpNextPlaylist.Count > 0)
                {
                    itemsToBeRemoved.Clear();

                    foreach (var i in BoomPlayer.Instance.UpNextPlaylist.Where(i => i.Source == item.Source))
                    {
                        itemsToBeRemoved.Add(i);
                    }

                    foreach (var i in itemsToBeRemoved)
                    {
                        // UpNext entries are cast to UpNextBoomPlaylistModel for removal from that
                        // queue.
                        BoomPlayer.Instance.UpNextPlaylist.Remove((UpNextBoomPlaylistModel)i);
                    }
                }

                // Selected/Currently Playing Song Location.
                if (Settings.Default.PlayerData.SelectedSongLocation == item.Source)
                {
                    // If the deleted file is the selected song, the player moves on, with the
                    // first PlayNext argument following whether it is playing right now.
                    if (Settings.Default.Player.IsPlayerPlaying)
                    {
                        BoomPlayer.Instance.PlayNext(true, false, true);
                    }
                    else
                    {
                        // Deleted song is in playback. We need to let the media to start next song after processed the #DeleteItem
                        BoomPlayer.Instance.PlayNext(false, true, true);
                    }
                }

                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Requires UserPlaylistViewModel.Instance, its title and the item's container to be
        /// non-null. The null-forgiving operators only silence the compiler. Every "Title$"
        /// occurrence is removed, e.g. "Rock$Pop$" with "Pop" open becomes "Rock$", and the row
        /// stays in AllSongs.
        /// </summary>
        public static int RemoveItemFromUserPlaylist(PlaylistModel item)
        {
            // Get the user playlist title
            string PlaylistTitle = UserPlaylistViewModel.Instance.UserPlaylistTitle!;

            // Remove playlist Title from PlaylistContainer column
            item.PlaylistContainer = item.PlaylistContainer!.Replace(PlaylistTitle + "$", "");

            // Update PlaylistContainer column from Playlist Table
            if (PlaylistDataAccess.UpdatePlaylistContainerValueInPlaylist(item, false) > 0)
            {
                UserPlaylistItems.Remove(item);

                // The selected song is matched by Id here, whereas DeleteItem matches it by
                // Source.
                if (Settings.Default.PlayerData.SelectedSongId == item.Id)
                {
                    if (Settings.Default.Player.IsPlayerPlaying)
                    {
                        BoomPlayer.Instance.PlayNext(true, false, false);
                    }
                    else
                    {
                        // Deleted song is in playback. We need to let the media to start next song after processed the #DeleteItem
                        BoomPlayer.Instance.PlayNext(false, false, false);
                    }
                }

                return 1;
            }

            return -1;
        }

        /// <summary>
        /// This will delete all the songs from the Playlist (includes Default Playlists) indicated by the title.
        /// </summary>
        /// <param name="title">The playlist title.</param>
        /// <param name="DeleteAllSongs">True if all songs should be deleted, false otherwise.</param>
        /// <returns>Total number of songs deleted from the Playlist.</returns>
        internal static int DeleteSongsFromPlaylist(string title, bool DeleteAllSongs = false)
        {
            // Stays 0 in the container branch, so only the DeleteAllSongs path returns a real
            // count; ClearPlaylist and DeletePlaylist ignore the value.
            int totalRowEffected = 0;

            // Delete all the songs from the BoomPlaylistModel via database query.
            if (DeleteAllSongs)
            {
                totalRowEffected = PlaylistDataAccess.Instance.DeleteAll();
            }
            // Delete only the songs from the PlaylistContainer via database query.
            else
            {
                // Each matching track is changed in memory and then written to the database, one
                // track at a time.
                foreach (var track in AllSongsPlaylistItems)
                {
                    // Only a whole "title$" entry is matched and removed; e.g.
                    // container "Rock$Pop$" with title "Pop" becomes "Rock$".
                    if (("$" + track.PlaylistContainer!).Contains("$" + title + "$"))
                    {
                        track.PlaylistContainer = ("$" + track.PlaylistContainer).Replace("$" + title + "$", "$").Substring(1);

                        // Update the PlaylistContainer and DO NOT created the Track again since we are still updating the container of existing track.
                        PlaylistDataAccess.UpdatePlaylistContainerValueInPlaylist(track, false);
                    }
                }

            }

            return totalRowEffected;
        }

        /// <summary>
        /// Refills the target list, or UserPlaylistItems when none is given, with tracks whose
        /// whole container equals "Title$", then sorts it by the current setting. A container such
        /// as "Rock$Pop$" does not match "Pop", and a null title matches nothing.
        /// </summary>
        public static ObservableCollection<PlaylistModel> LoadUserPlaylist(string UserPlaylistTitle, ObservableCollection<PlaylistModel>? collection = null)
        {
            if (collection == null)
                collection = UserPlaylistItems;

            // Cleared first, so a title with no matches leaves the target empty.
            collection.Clear();

            foreach (var item in AllSongsPlaylistItems)
            {
                if (item.PlaylistContainer != null && UserPlaylistTitle != null && item.PlaylistContainer == UserPlaylistTitle + "$")
                {
                    collection.Add(item);
                }
            }

            // Retrieve the Sort index.
            SortPlaylist(collection);

            return collection;
        }

        internal static void SortPlaylist(ObservableCollection<PlaylistModel> collection)
        {
            // OrderPlaylist returns a separate List, so clearing the collection afterwards loses
            // nothing. Items are re-added one by one, raising a change notification for each.
            List<PlaylistModel> resultList = OrderPlaylist(collection);

            collection.Clear();

            foreach (var item in resultList)
            {
                collection.Add(item);
            }
        }

        public static List<PlaylistModel> OrderPlaylist(ObservableCollection<PlaylistModel> boomPlaylist)
        {
            IOrderedEnumerable<PlaylistModel> playlist;

            // The saved index is cast straight to OrderBy, and an index that names no listed case
            // falls back to title order.
            switch ((OrderBy)Settings.Default.Playlist.SortPlaylistSelectedIndex)
            {
                case OrderBy.Album:
                    playlist = boomPlaylist.OrderBy(p => p.Album);
                    break;
                case OrderBy.Title:
                    playlist = boomPlaylist.OrderBy(p => p.Title);
                    break;
                case OrderBy.Artist:
                    playlist = boomPlaylist.OrderBy(p => p.Artist);
                    break;
                case OrderBy.Time:
                    playlist = boomPlaylist.OrderByDescending(p => p.Time);
                    break;
                case OrderBy.AddedTime:
                    // Newest additions first; Time above is likewise sorted highest first.
                    playlist = boomPlaylist.OrderByDescending(p => p.AddedTime);
                    break;
                default:
                    playlist = boomPlaylist.OrderBy(p => p.Title);
                    break;
            }

            // LINQ OrderBy is stable, so tied entries keep their current relative order.
            return playlist.ToList();
        }
    }
}
