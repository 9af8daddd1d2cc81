/*
 * Defines the display modes a playlist row can take and the row control that shows one song. A row
 * gets its song through PlaylistItemContent and its mode through DisplayType, which defaults to
 * Extended. Each new row overwrites the static Instance and view model, so they refer to the row
 * built last. Context menu handlers add the song to a chosen user playlist, choose which playlist
 * to view, and set the player's search popup flags. The play button raises PlayButtonClick, which
 * the playlist pages handle by reading PlaylistItemContent.
 */
using Boom3D.Controls;
using Boom3D.RadioApp;
using Foundation.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.PlaylistApp
{
    public enum PlaylistDisplayType
    {
        Compact,
        Extended,
        Library,
        Container,
        QueueItem,
        UpNextQueueItem
    }

    /// <summary>
    /// Interaction logic for PlaylistItem.xaml
    /// </summary>
    public partial class PlaylistItem : UserControl
    {
        /// <summary>
        /// Holds whichever row was constructed last.
        /// </summary>
        public static PlaylistItem Instance = null;
        internal static PlaylistItemViewModel PlaylistItemVM;
        public event EventHandler PlayButtonClick;


        #region Public Dependancy Properties

        /// <summary>
        /// Typed as object; the handlers here and in the pages cast it to PlaylistModel.
        /// </summary>
        public static readonly DependencyProperty PlaylistItemContentProperty = DependencyProperty.Register(nameof(PlaylistItemContent), typeof(object), typeof(PlaylistItem));

        public object PlaylistItemContent
        {
            get { return (object)GetValue(PlaylistItemContentProperty); }
            set { SetValue(PlaylistItemContentProperty, value); }
        }

        #endregion


        #region DisplayType

        /// <summary>
        /// The name passed to Register must match the DisplayType property below for bindings to
        /// find it.
        /// </summary>
        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register("DisplayType",
            typeof(PlaylistDisplayType), typeof(PlaylistItem), new PropertyMetadata(PlaylistDisplayType.Extended));

        #endregion


        public PlaylistItem()
        {
            InitializeComponent();
            Instance = this;
            PlaylistItemVM = ServiceProvider.Get<PlaylistItemViewModel>();
            DataContext = PlaylistItemVM;
        }

        public PlaylistDisplayType DisplayType
        {
            get
            {
                return (PlaylistDisplayType)GetValue(DisplayTypeProperty);
            }
            set
            {
                SetValue(DisplayTypeProperty, value);
            }
        }

        /// <summary>
        /// The song comes from the ListView's Tag and the target playlist name from the chosen
        /// entry's Title.
        /// </summary>
        private void AddToUserPlaylist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            LibraryItem item = lv.SelectedItem as LibraryItem;

            // A cleared selection yields null and adds nothing.
            if (item == null)
            {
                return;
            }

            string Text = item.Title;

            PlaylistController.AddItem(((PlaylistModel)lv.Tag), Text);
        }

        private void ViewInUserPlaylist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Set before the selection is checked, so it happens even when nothing is selected.
            BoomPlayer.Instance.IsRadioControlOpen = true;

            ListView lv = sender as ListView;
            LibraryItem item = lv.SelectedItem as LibraryItem;

            if (item != null && item.PageName == PageType.AllSongsPlaylist)
            {
                // The all-songs entry clears the user playlist choice and selects default option
                // 0.
                Settings.Default.Playlist.UserPlaylistSelectedIndex = -1;
                Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = 0;

            }
            else if (item != null)
            {
                // SingleOrDefault throws if two playlists share the Id; with no match,
                // IndexOf(null) gives -1.
                Settings.Default.Playlist.UserPlaylistSelectedIndex = PlaylistController.CustomPlaylists.IndexOf(PlaylistController.CustomPlaylists.Where(p => p.Id == item.Id).SingleOrDefault());
            }
        }

        private void MainContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            BoomPlayer.Instance.IsSearchPopupOpen = true;
            BoomPlayer.Instance.SearchPopupStaysOpen = true;
        }

        private void MainContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Both open and close leave IsSearchPopupOpen true; only SearchPopupStaysOpen differs.
            BoomPlayer.Instance.IsSearchPopupOpen = true;
            BoomPlayer.Instance.SearchPopupStaysOpen = false;
        }

        private void PlayListItemUserControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // A row whose binding has been cut off holds DisconnectedSource instead of a song, so
            // no menu is loaded for it.
            if (PlaylistItemContent != System.Windows.Data.BindingOperations.DisconnectedSource)
            {
                LibraryContainer.Instance.LoadViewInPlaylistContainer((PlaylistModel)PlaylistItemContent);
            }
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes this row as sender so handlers can read its PlaylistItemContent.
            PlayButtonClick?.Invoke(this, e);
        }
    }
}
