/*
 * Handles the panel's direct UI events: inline renaming of user playlists, the new-playlist text
 * box, deleting with the Delete key, reordering user playlists by drag and drop, and the join
 * placeholder and close buttons. Renaming and creation hand off to RenameUserPlaylist and
 * AddUserPlaylist, and share the selectedUserPlaylistName and IsNewPlaylistTextBoxVisible state
 * with them. A drag runs as mouse down, then mouse move, then drop, passing startPoint, oldIndex
 * and draggedItem between the handlers. The drop moves the entry in
 * PlaylistController.CustomPlaylists, writes the sort indexes to the database and renumbers the
 * in-memory ones.
 */
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.PlaylistApp;
using Boom3D.PlaylistApp.Data;
using Boom3D.RadioApp;
using JalnoZa.Logger;
using Loc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Boom3D.Controls.RelayCommand;
using static Boom3D.RadioApp.RadioHelper;
using LogConstant = Foundation.Core.LogConstant;

namespace Boom3D.Controls
{
    public partial class LibraryContainer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Position of the dragged playlist when the drag started. It is -1 when no drag is pending
        /// and is reset after each drop.
        /// </summary>
        private int oldIndex = -1;
        private LibraryItem draggedItem = new LibraryItem();
        /// <summary>
        /// Press position relative to the window root, used as the origin for the drag threshold.
        /// </summary>
        private Point startPoint;

        public static readonly DependencyProperty PlaceholderCommandProperty
            = DependencyProperty.Register("PlaceholderCommand", typeof(ICommand), typeof(LibraryContainer));

        #region Click Handlers
        /// <summary>
        /// Only records an analytics event with "Is Open" set to false.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            var dict = new Dictionary<string, Object>();
            dict["Is Open"] = false;
            _analyticsLogger.RecordEvent(LogConstant.Event.TogglePlayer, dict);
        }

        /// <summary>
        /// Drives inline renaming. The first key press records the original title. Escape puts that
        /// title back and leaves edit mode. Enter with non-empty text commits, and if
        /// RenameUserPlaylist returns 0 the box stays editable with the original title still held.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            var senderText = (TextBox)sender;

            var senderTextBoxDataContext = (LibraryItem)senderText.DataContext;

            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (selectedUserPlaylistName != null)
                {
                    senderText.Text = selectedUserPlaylistName;
                }
                else
                {
                    senderText.Text = senderTextBoxDataContext.Title;
                }

                selectedUserPlaylistName = null;
                senderTextBoxDataContext.IsEditable = false;
            }
            else
            {
                if (selectedUserPlaylistName == null)
                {
                    selectedUserPlaylistName = senderTextBoxDataContext.Title;
                }

                if (e.Key == System.Windows.Input.Key.Enter && senderText.Text != "")
                {
                    if (RenameUserPlaylist(selectedUserPlaylistName, senderText.Text) == 1)
                    {
                        selectedUserPlaylistName = null;
                        senderTextBoxDataContext.IsEditable = false;
                        senderTextBoxDataContext.Title = senderText.Text;
                    }
                }
            }
        }

        /// <summary>
        /// Leaving the box mid-edit restores the original title. After a successful Enter the held
        /// title is already null, so the new title stays.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var senderDataContext = (LibraryItem)((TextBox)sender).DataContext;

            if (selectedUserPlaylistName != null)
            {
                senderDataContext.Title = selectedUserPlaylistName;
            }

            selectedUserPlaylistName = null;
            senderDataContext.IsEditable = false;
        }

        /// <summary>
        /// Focuses the rename box as soon as it becomes visible, so typing goes straight into it.
        /// </summary>
        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                ((TextBox)sender).Focus();
            }
        }

        /// <summary>
        /// Delete removes the selected user playlist; nothing happens when no playlist is selected.
        /// </summary>
        private void UserPlaylistCollectionListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                var senderListView = (ListView)sender;
                if (senderListView.SelectedIndex != -1)
                {
                    PlaylistController.DeletePlaylist((LibraryItem)senderListView.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Commits when focus leaves while the box is open. Escape hides the box first, so leaving
        /// it afterwards does not create a playlist.
        /// </summary>
        private void NewPlaylistTextbox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsNewPlaylistTextBoxVisible)
            {
                AddUserPlaylist();
            }
        }

        /// <summary>
        /// Return with a non-empty name commits the new playlist.
        /// </summary>
        private void ExtendedTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                IsNewPlaylistTextBoxVisible = false;
            }
            else if (e.Key == System.Windows.Input.Key.Return && NewPlaylistName != "")
            {
                AddUserPlaylist();
            }
        }

        public ICommand PlaceholderCommand
        {
            get { return (ICommand)GetValue(PlaceholderCommandProperty); }
            set { SetValue(PlaceholderCommandProperty, value); }
        }

        public event Action PlaceholderClicked;

        /// <summary>
        /// Closes the player's radio control, then runs the bound command and raises the event.
        /// Either of those may be unset.
        /// </summary>
        private void OnJoinClick(object sender, RoutedEventArgs e)
        {
            BoomPlayer.Instance.IsRadioControlOpen = false;
            PlaceholderCommand?.Execute(sender);
            PlaceholderClicked?.Invoke();
        }

        /// <summary>
        /// Walks up the visual tree from current, including current itself, and returns the first T
        /// found, or null once the root is passed.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        private void UserPlaylistCollectionListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// A drag starts only while the left button is held and the pointer has moved beyond the
        /// system drag distance on either axis from the press point.
        /// </summary>
        private void UserPlaylistCollectionListView_MouseMove(object sender, MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(null);
            var diff = startPoint - currentPosition;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    var listView = sender as ListView;
                    var listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);
                    if (listViewItem == null) return;

                    draggedItem = (LibraryItem)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
                    if (draggedItem == null) return;

                    // oldIndex is read from the list's selection at this moment.
                    oldIndex = UserPlaylistCollectionListView.SelectedIndex;

                    var dragData = new DataObject("LibraryItem", draggedItem);
                    // DoDragDrop returns only when the drop ends or is cancelled.
                    DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.Copy | DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Refuses drags that lack "LibraryItem" data or whose event Source is not this list.
        /// </summary>
        private void UserPlaylistCollectionListView_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("LibraryItem") || sender != e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void UserPlaylistCollectionListView_Drop(object sender, DragEventArgs e)
        {
            int newIndex = -1;
            if (e.Data.GetDataPresent("LibraryItem") && sender == e.Source)
            {
                var listView = sender as ListView;
                var listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);

                if (listViewItem == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                var libraryItem = (LibraryItem)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
                e.Effects = DragDropEffects.Move;

                // The target position is looked up in CustomPlaylists, so the list must display
                // that collection in the same order.
                newIndex = PlaylistController.CustomPlaylists.IndexOf(libraryItem);

                if (oldIndex >= 0 && newIndex >= 0 && oldIndex != newIndex)
                {
                    PlaylistController.CustomPlaylists.Move(oldIndex, newIndex);
                    UserPlaylistDataAccess.Instance.UpdateCustomPlaylistSortIndexValues(oldIndex, newIndex, draggedItem);

                    // Items between the two positions shift one place toward the gap, taking sort
                    // indexes to equal list positions. For example, moving from 1 to 3 turns sort
                    // indexes 2 and 3 into 1 and 2, and the dragged item becomes 3. Moving from 3
                    // to 1 turns 1 and 2 into 2 and 3. The dragged item, at oldIndex, falls
                    // outside both ranges.
                    if (newIndex > oldIndex)
                    {
                        foreach (var item in PlaylistController.CustomPlaylists)
                        {
                            if (item.CustomPlaylistSortIndex > oldIndex && item.CustomPlaylistSortIndex <= newIndex)
                            {
                                item.CustomPlaylistSortIndex--;
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in PlaylistController.CustomPlaylists)
                        {
                            if (item.CustomPlaylistSortIndex >= newIndex && item.CustomPlaylistSortIndex < oldIndex)
                            {
                                item.CustomPlaylistSortIndex++;
                            }
                        }
                    }

                    draggedItem.CustomPlaylistSortIndex = newIndex;
                }

                // Cleared so a later drop without a new drag start does not move anything.
                oldIndex = -1;
            }
        }

        /// <summary>
        /// Starts the custom station flow; the async method returns at its first await.
        /// </summary>
        private void OnAddCustomRadioStationBtnClick(object sender, RoutedEventArgs e)
        {
            AddCustomRadioStation();
        }
        #endregion
    }
}
