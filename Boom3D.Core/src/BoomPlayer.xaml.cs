/*
 * Wraps a WPF MediaPlayer in a user control that keeps a playlist, plays the selected entry and
 * saves the selection, position, playing flag, repeat mode and shuffle flag in application
 * settings. Files dropped on the control or picked in a dialog are read for tags on a worker task,
 * stored through PlaylistModelViewModel, and then the list is reloaded from that store. Choosing
 * an item raises SelectionChanged, which reopens the media. Next and previous only write
 * PlaylistSelectedIndex in settings, and none of them touches the list selection here. A
 * one-second timer copies the media position into the saved time, the slider and the time label,
 * and it stops itself once the saved playing flag is false.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using TagLib;
using TagLib.Mpeg;
using static TagLib.File;
using File = System.IO.File;

namespace Boom3D.Core
{
    public partial class BoomPlayer : UserControl, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Single media engine, reused for every track: it is stopped and closed before each new
        /// Open.
        /// </summary>
        private MediaPlayer MPlayer;
        /// <summary>
        /// Ticks once a second while media plays, refreshing the position display and saving the
        /// position.
        /// </summary>
        private DispatcherTimer SliderTimer;
        /// <summary>
        /// Lets GetAudioFileInfo show the corrupt-file dialog once per batch of adds; it is cleared
        /// after showing and set again when a batch ends.
        /// </summary>
        public bool ShowIsCorrupt { get; set; } = true;
        /// <summary>
        /// Last constructed control; GetAudioFileInfo reads ShowIsCorrupt through it.
        /// </summary>
        public static BoomPlayer Instance;
        /// <summary>
        /// Backing fields for progress counts bound from the view; both are reset to zero after
        /// each add batch.
        /// </summary>
        private int filesAddedCount;
        private int totalFilesCount;

        #endregion Members

        #region PropertyChanged

        /// <summary>
        /// Starts with an empty handler so NotifyPropertyChanged can raise it without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion PropertyChanged

        #region Public Property

        /// <summary>
        /// Raised after a drop batch finishes loading, with no event args.
        /// </summary>
        public event RoutedEventHandler FileLoaded;

        /// <summary>
        /// Location of the media last opened by HandleFileOpen; null once playback has been closed.
        /// </summary>
        public string FilePath { get; private set; }
        /// <summary>
        /// Duration of the current media; it keeps the previous value when the new media reports
        /// none.
        /// </summary>
        public TimeSpan TotalTime { get; set; }

        #endregion Public Property

        public BoomPlayer()
        {
            // Set before InitializeComponent so bindings in the markup resolve against this
            // control.
            DataContext = this;
            InitializeComponent();
            Instance =this;
            MPlayer = new MediaPlayer();

            SliderTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            SliderTimer.Tick += TrialTimer_Tick;

            MPlayer.MediaOpened += MediaPlayerInstance_MediaOpened;
            MPlayer.MediaEnded += MPlayer_MediaEnded;
            Loaded += BoomPlayer_Loaded;
            MPlayer.Volume = 1;
            // Hidden until a file is opened, so an empty player shows no controls.
            PlayerGrid.Visibility = Visibility.Collapsed;
            // Loads the stored playlist and restores the saved selection index.
            UpdatePlaylist();
            if (Playlist.SelectedItem != null)
            {
                // Reopens the restored selection without starting playback (Play is false).
                HandleFileOpen((Playlist.SelectedItem as PlaylistModel).Location, false);
            }
        }

        /// <summary>
        /// Chooses what follows a finished track from the repeat setting, a string where empty
        /// means no repeat, "true" wraps the whole list and "false" reopens the same file. For
        /// example, at index 4 of 5 with "true", PlayNext finds 5 is not below 5 and wraps to 0;
        /// with an empty setting playback stops and the playing flag is cleared.
        /// </summary>
        private void MPlayer_MediaEnded(object sender, EventArgs e)
        {
            if (Playlist.SelectedIndex == Playlist.Items.Count - 1)
            {
                if (string.IsNullOrEmpty(Properties.Settings.Default.IsRepeatEnabled) || string.IsNullOrWhiteSpace(Properties.Settings.Default.IsRepeatEnabled))
                {
                    MPlayer.Stop();
                    Properties.Settings.Default.IsPlayerPlaying = false;
                    return;
                }
                else
                {
                    if (Properties.Settings.Default.IsRepeatEnabled.ToLower() == "true")
                    {
                        PlayNext();
                        return;
                    }
                }
            }
            // Reached for any non-last track, or for the last track when the setting is neither
            // empty nor "true"; a value of "false" reopens the current file, and anything else
            // moves on.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.IsRepeatEnabled) || !string.IsNullOrWhiteSpace(Properties.Settings.Default.IsRepeatEnabled))
            {
                if (Properties.Settings.Default.IsRepeatEnabled.ToLower() == "false")
                {
                    HandleFileOpen(FilePath);
                    return;
                }
            }
            PlayNext();
        }

        private void MediaPlayerInstance_MediaOpened(object sender, EventArgs e)
        {
            // Duration is read when the media opens; if none is known, TotalTime keeps its old
            // value.
            if (MPlayer.NaturalDuration.HasTimeSpan)
            {
                TotalTime = MPlayer.NaturalDuration.TimeSpan;
            }
            // Hours are shown only when needed: 1:05:30 formats as 01:05:30, while 4:12 formats as
            // 04:12.
            if (TotalTime.Hours > 0)
            {
                TimeSpanFormat = "{0:hh\\:mm\\:ss}";
            }
            else
            {
                TimeSpanFormat = "{0:mm\\:ss}";
            }
            TotalTimeTB.Text = string.Format(TimeSpanFormat, TotalTime);
            // Restarting the timer puts its next tick a full interval after the open.
            if (SliderTimer.IsEnabled)
            {
                SliderTimer.Stop();
            }
            SliderTimer.Start();
        }

        private string TimeSpanFormat = "{0:mm\\:ss}";

        /// <summary>
        /// Copies the media position into the saved PlayerTime, then drives the label and slider
        /// from that saved value.
        /// </summary>
        private void TrialTimer_Tick(object sender, EventArgs e)
        {
            if (MPlayer.NaturalDuration.HasTimeSpan)
            {
                if (MPlayer.NaturalDuration.TimeSpan.TotalMilliseconds > 0)
                {
                    ProgressSlider.Maximum = TotalTime.TotalMilliseconds;
                    if (TotalTime.TotalMilliseconds > 0)
                    {
                        // A zero position does not overwrite the saved time, so a time restored at
                        // launch stays on screen until playback actually moves.
                        if (MPlayer.Position.TotalMilliseconds > 0)
                        {
                            Properties.Settings.Default.PlayerTime = MPlayer.Position.TotalMilliseconds;
                        }
                        CurrentTimeTB.Text = string.Format(TimeSpanFormat, TimeSpan.FromMilliseconds(Properties.Settings.Default.PlayerTime));
                        ProgressSlider.Value = Properties.Settings.Default.PlayerTime;
                    }
                }
            }
            // The timer stops itself once the saved playing flag turns false.
            if (!Properties.Settings.Default.IsPlayerPlaying)
            {
                SliderTimer.Stop();
            }
        }

        /// <summary>
        /// PlayerType is read only here, so setting it after the control has loaded does not change
        /// the visual state.
        /// </summary>
        private void BoomPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            if (PlayerType == PlayerType.Compact)
            {
                PlayerModeCompact();
            }
        }

        private void PlayerModeCompact()
        {
            VisualStateManager.GoToElementState(MainGrid, "Compact", true);
        }

        #region PlayerType
        /// <summary>
        /// Dependency property choosing compact or expanded layout; it defaults to Expanded.
        /// </summary>
        public static readonly DependencyProperty PlayerTypeProperty =
            DependencyProperty.Register("PlayerType",
                typeof(PlayerType), typeof(BoomPlayer),
                new PropertyMetadata(PlayerType.Expanded));

        public PlayerType PlayerType
        {
            get { return (PlayerType)GetValue(PlayerTypeProperty); }
            set { SetValue(PlayerTypeProperty, value); }
        }
        #endregion PlayerType

        #region Helper Functions

        /// <summary>
        /// Rebuilds the list from a fresh view model and returns the index to use; -1 means use the
        /// saved index. The saved index is written back only when the list has items, and the
        /// placeholder shows when it is empty.
        /// </summary>
        public int UpdatePlaylist(int oldindex = -1)
        {
            if (oldindex == -1)
            {
                oldindex = Properties.Settings.Default.PlaylistSelectedIndex;
            }

            // Unhooked while the items source is replaced, so resetting the list does not run
            // Playlist_SelectionChanged and reopen a file.
            Playlist.SelectionChanged -= Playlist_SelectionChanged;
            Playlist.ItemsSource = new PlaylistModelViewModel().PlaylistItems;
            if (Playlist.Items.Count > 0)
            {
                Properties.Settings.Default.PlaylistSelectedIndex = oldindex;
                Playlist.Visibility = Visibility.Visible;
                PlaylistPlaceholder.Visibility = Visibility.Collapsed;
            }
            else
            {
                Playlist.Visibility = Visibility.Collapsed;
                PlaylistPlaceholder.Visibility = Visibility.Visible;
            }
            Playlist.SelectionChanged +=Playlist_SelectionChanged;
            return oldindex;
        }

        /// <summary>
        /// Clearing DataContext first makes the grid rebind even when the same model is passed
        /// again; a non-null model shows the player and starts playback.
        /// </summary>
        private void UpdateInfoGrid(PlaylistModel playlistModel)
        {
            InfoGrid.DataContext = null;
            InfoGrid.DataContext = playlistModel;
            if (InfoGrid.DataContext != null)
            {
                PlayerGrid.Visibility = Visibility.Visible;
                MPlayer.Play();
            }
        }
        /// <summary>
        /// Setter raises PropertyChanged; AddFile increments it from the worker task.
        /// </summary>
        public int FilesAddedCount
        {
            get { return filesAddedCount; }
            set
            {
                filesAddedCount = value;
                NotifyPropertyChanged("FilesAddedCount");
            }
        }
        public int TotalFilesCount
        {
            get { return totalFilesCount; }
            set
            {
                totalFilesCount = value;
                NotifyPropertyChanged("TotalFilesCount");
            }
        }

        #endregion Helper Functions

        #region Load Music

        /// <summary>
        /// Loads dropped files on a worker task, then reloads the list on the UI thread. If exactly
        /// one item was added it becomes the saved selection and the playing flag is set; otherwise
        /// an unset index becomes 0.
        /// </summary>
        private async void PlaceHolderGrid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data != null)
            {
                bool ShowDialog = false;
                int oldcount = Playlist.Items.Count;
                // GetData returns null when the drop holds no file list, and the task then returns
                // at once.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                Task task = Task.Run((Action)delegate
                      {

                          if (files == null)
                          {
                              return;
                          }
                          TotalFilesCount = files.Length;
                          foreach (string file in files)
                          {
                              var ext = System.IO.Path.GetExtension(file).ToLower();
                              // Only these extensions are tried; other dropped files are skipped
                              // and do not raise FilesAddedCount.
                              if (ext == ".mp3" || ext == ".m4a" || ext == ".flac" || ext == ".aac" || ext == ".wav" || ext == ".mp4" || ext == ".wma" || ext == ".mov" || ext == ".avi")
                              {

                                  try
                                  {
                                      AddFile(file);
                                  }
                                  catch (Exception)
                                  {
                                      // Any failure while adding just sets the flag; one dialog is
                                      // shown after the whole batch instead of one per file.
                                      ShowDialog = true;
                                  }

                              }
                          }
                      });

                DBLoadingGrid.Visibility = Visibility.Visible;
                await task;
                UpdatePlaylist();

                // Example: 3 items before and 4 after selects index 3; passing through -1 first
                // makes the saved index change even if it already held that value.
                if (oldcount < Playlist.Items.Count&& oldcount + 1 == Playlist.Items.Count)
                {
                    Properties.Settings.Default.PlaylistSelectedIndex = -1;
                    Properties.Settings.Default.IsPlayerPlaying = true;
                    Properties.Settings.Default.PlaylistSelectedIndex = Playlist.Items.Count - 1;
                }
                else if (Properties.Settings.Default.PlaylistSelectedIndex == -1)
                {
                    Properties.Settings.Default.PlaylistSelectedIndex = 0;
                }

                FileLoaded?.Invoke(sender, null);
                // Re-arms the once-per-batch corrupt-file dialog for the next batch.
                ShowIsCorrupt = true;
                DBLoadingGrid.Visibility = Visibility.Collapsed;
                if (ShowDialog)
                {
                    new DialogBox(Properties.BoomResources.CorruptFileMessage).ShowDialog();
                    ShowDialog = false;
                }
                // The playlist popup opens only when the list actually grew.
                if (oldcount < Playlist.Items.Count)
                {
                    PlaylistPopup.IsOpen = true;
                }
                task?.Dispose();
                TotalFilesCount = 0;
                FilesAddedCount = 0;
            }
        }

        /// <summary>
        /// Same flow as a drop but with no extension check, since the open-file dialog already
        /// filters the names.
        /// </summary>
        private async void AddFiles(string[] FileNames)
        {
            bool ShowDialog = false;
            int oldcount = Playlist.Items.Count;
            Task<bool> task = Task<bool>.Run((Func<bool>)delegate
            {
                TotalFilesCount = FileNames.Length;
                foreach (string file in FileNames)
                {
                    try
                    {
                        AddFile(file);
                    }
                    catch (Exception)
                    {
                        ShowDialog = true;
                    }
                }
                FileNames = null;
                return true;
            });
            DBLoadingGrid.Visibility = Visibility.Visible;
            await task;
            UpdatePlaylist();

            // When nothing is loaded in the info grid, the player advances to the next track and
            // starts playing.
            if (InfoGrid.DataContext == this || InfoGrid.DataContext == null)
            {
                PlayNext();
                Properties.Settings.Default.IsPlayerPlaying = true;
            }
            ShowIsCorrupt = true;   
            DBLoadingGrid.Visibility = Visibility.Collapsed;
            if (ShowDialog)
            {
                new DialogBox(Properties.BoomResources.CorruptFileMessage).ShowDialog();
                ShowDialog = false;
            }
            if (oldcount < Playlist.Items.Count)
            {
                PlaylistPopup.IsOpen = true;
            }
            task?.Dispose();
            TotalFilesCount = 0;
            FilesAddedCount = 0;
        }

        /// <summary>
        /// Files whose tags cannot be read give a null model and are skipped, so FilesAddedCount
        /// counts only stored items.
        /// </summary>
        private void AddFile(string path)
        {
            PlaylistModel item = GetAudioFileInfo(path);
            if (item == null)
            {
                return;
            }
            PlaylistModelViewModel.AddItem(item);
            FilesAddedCount++;
        }

        /// <summary>
        /// Stops and closes the current media, then opens fileLocation; a null location just closes
        /// playback and hides the player.
        /// </summary>
        private void HandleFileOpen(string fileLocation, bool Play=true)
        {
            if (fileLocation != null)
            {
                InfoGrid.DataContext = null;
                MPlayer.Stop();
                MPlayer.Close();                
                PlayerGrid.Visibility = Visibility.Visible;
                // The list's selected model is preferred; tags are read from the file only when
                // nothing is selected.
                var SelectedItem = Playlist.SelectedItem as PlaylistModel ?? GetAudioFileInfo(fileLocation);

                if (SelectedItem == null)
                {
                    // Returns before FilePath is set, so when tags cannot be read the previous
                    // path is kept.
                    return;
                }
                InfoGrid.DataContext = SelectedItem;               
                MPlayer.Open(new Uri(fileLocation, UriKind.RelativeOrAbsolute));                             
                // Both flags are needed to play; either one false leaves the new media paused.
                if (Properties.Settings.Default.IsPlayerPlaying & Play)
                {
                    MPlayer.Play();
                }
                else
                {
                    MPlayer.Pause();
                }
            }
            else
            {
                MPlayer.Close();
                PlayerGrid.Visibility = Visibility.Collapsed;
            }
            FilePath = fileLocation;
        }

        /// <summary>
        /// Reads tags into a new PlaylistModel, or returns null when the file is corrupt, cannot be
        /// opened or has an unsupported format.
        /// </summary>
        public PlaylistModel GetAudioFileInfo(string v)
        {
            PlaylistModel playlistModel = null;
            // Undoes URI escaping, so "My%20Song.mp3" becomes "My Song.mp3" before opening.
            string path = Uri.UnescapeDataString(v);
            FileStream filestream = null;
            try
            {
                filestream = new FileStream(path, FileMode.Open, FileAccess.Read);
                // The same read-only stream is given as both read and write stream of the
                // abstraction.
                var abstraction = new StreamFileAbstraction(path, filestream, filestream);
                using (var file = TagLib.File.Create(abstraction))
                {

                    var tag = file.Tag;
                    // Missing tags fall back: title to the file name, artist to the resource text,
                    // art to an empty array.
                    playlistModel = new PlaylistModel
                    {
                        Title = tag.Title != null ? tag.Title : new FileInfo(path).Name,
                        Artist = tag.FirstPerformer != null ? tag.FirstPerformer : Properties.BoomResources.UnknownArtistText,
                        Album = tag.Album,
                        Year = tag.Year.ToString(),
                        Comments = tag.Comment,
                        Location = path,
                        AlbumArt = (tag.Pictures.Length >= 1) ? tag.Pictures[0].Data.Data : new byte[0]
                    };
                }
                abstraction.CloseStream(abstraction.ReadStream);
                abstraction.CloseStream(abstraction.WriteStream);
            }
            catch (CorruptFileException)
            {
                // Shown at most once until ShowIsCorrupt is set again at the end of the add batch.
                if (Instance.ShowIsCorrupt)
                {
                    new DialogBox(Properties.BoomResources.CorruptFileMessage).ShowDialog();
                    Instance.ShowIsCorrupt = false;
                }
            }
            catch (IOException e)
            {
                // Unlike corrupt files, every I/O failure shows its own dialog with the exception
                // message.
                new DialogBox(e.Message).ShowDialog();
            }
            catch (TagLib.UnsupportedFormatException)
            {
            }
            finally
            {
                // Disposed on every path, including after the abstraction has closed it.
                filestream?.Dispose();
            }
            return playlistModel;
        }

        #endregion Load Music

        #region Playlist Events

        /// <summary>
        /// Clicking this grid opens the same file dialog as the add button.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddNewButton_Click(sender, null);
        }

        private void PlaylistButton_Click(object sender, RoutedEventArgs e)
        {
            if (PlaylistPopup.IsOpen)
            {
                return;
            }
            PlaylistPopup.IsOpen = true;
        }

        /// <summary>
        /// The button is disabled while the popup is open and enabled again on close, so it cannot
        /// reopen the popup.
        /// </summary>
        void PlaylistPopup_Opened(object sender, EventArgs e)
        {
            PlaylistButton.IsEnabled = false;
            BringSelectionIntoView(Playlist.SelectedItem);
        }

        /// <summary>
        /// ScrollIntoView runs first because ContainerFromItem returns null for items whose
        /// container has not been generated; focus is skipped in that case.
        /// </summary>
        void BringSelectionIntoView(object item)
        {
            if (item != null)
            {
                Playlist.ScrollIntoView(item);

                ListBoxItem container = (ListBoxItem)Playlist.ItemContainerGenerator.ContainerFromItem(item);

                if (container != null)
                {
                    container.Focus();
                }
            }
        }

        void PlaylistPopup_Closed(object sender, EventArgs e)
        {
            PlaylistButton.IsEnabled = true;
        }

        /// <summary>
        /// Any user pick opens the file and forces the playing flag on, so choosing from the list
        /// always plays.
        /// </summary>
        private void Playlist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox).SelectedItem is PlaylistModel item)
            {
                HandleFileOpen(item.Location);               
            }
            BringSelectionIntoView(Playlist.SelectedItem);
            if (!Properties.Settings.Default.IsPlayerPlaying)
            {
                Properties.Settings.Default.IsPlayerPlaying = true;
            }
        }

        /// <summary>
        /// Deletes the clicked row and works out the saved index that should follow. Example:
        /// selected index 3 with a deleted item whose Id is below the selected one gives 2.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            int NewIndex = Properties.Settings.Default.PlaylistSelectedIndex;
            PlaylistModel itemToDelete = (sender as Button).DataContext as PlaylistModel;
            PlaylistModel selectedItem = Playlist.SelectedItem as PlaylistModel;

            PlaylistModelViewModel.DeleteItem(itemToDelete);

            // Ids are compared to decide whether the deleted item came before the selected one.
            if (selectedItem != null && itemToDelete.Id < selectedItem.Id)
            {
                NewIndex--;
            }
            UpdatePlaylist(NewIndex);

            // The deleted item counts as the playing one when the titles match; then playback
            // stops and the player hides.
            if (selectedItem != null && itemToDelete.Title == selectedItem.Title)
            {
                MPlayer.Stop();
                Properties.Settings.Default.PlaylistSelectedIndex = -1;
                PlayerGrid.Visibility = Visibility.Collapsed;
                Properties.Settings.Default.PlaylistSelectedIndex = NewIndex;
                if (Properties.Settings.Default.IsRepeatEnabled == "")
                {
                    // With repeat off and the last track removed, NewIndex equals the new count,
                    // so PlayPrev picks a valid index.
                    if (NewIndex == Playlist.Items.Count)
                    {
                        PlayPrev();
                    }
                }
            }

            // A single remaining item is selected directly.
            if (Playlist.Items.Count == 1)
            {
                Playlist.SelectedIndex = 0;
            }


            // An emptied list resets player and saved state.
            if (Playlist.Items.Count == 0)
            {
                ClearAll();
            }

        }

        private void ClearAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (new DialogBox(Properties.BoomResources.ClearPlaylistMessage, DialogBoxButtons.PrimarySecondary).ShowDialog() == DialogBoxResult.Primary)
            {
                ClearAll();
            }
        }

        /// <summary>
        /// Deletes every stored item and resets saved time, index and playing flag, then detaches
        /// the list so nothing stays bound.
        /// </summary>
        void ClearAll()
        {
            PlaylistModelViewModel.DeleteAll();
            UpdatePlaylist();
            MPlayer.Stop();
            MPlayer.Close();
            Properties.Settings.Default.PlayerTime = 0;
            Properties.Settings.Default.PlaylistSelectedIndex = -1;
            Properties.Settings.Default.IsPlayerPlaying = false;
            SliderTimer.Stop();
            InfoGrid.DataContext = null;
            Playlist.ItemsSource = null;
            PlayerGrid.Visibility = Visibility.Collapsed;
        }

        private void AddNewButton_Click(object sender, RoutedEventArgs e)
        {
            // Multiselect lets one pick add several files, handed to AddFiles together.
            Microsoft.Win32.OpenFileDialog Dlg = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = true
            };
            Dlg.Filter = "Audio files (*.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi)| *.mp3;*.m4a;*.flac;*.aac;*.wav;*.wma;*.mp4;*.mov;*.avi";
            // ShowDialog returns a nullable bool; Value is true only when files were confirmed.
            if (Dlg.ShowDialog().Value)
            {
                AddFiles(Dlg.FileNames);
            }
        }

        private void PlayPauseButton_Click(object sender, RoutedEventArgs e)
        {
            TogglePlayer();
        }

        /// <summary>
        /// Applies the current saved playing flag instead of flipping it: true resumes and restarts
        /// the timer, false pauses and stops it.
        /// </summary>
        private void TogglePlayer()
        {
            if (MPlayer == null)
            {
                return;
            }
            if (Properties.Settings.Default.IsPlayerPlaying)
            {
                SliderTimer.Start();
                Properties.Settings.Default.IsPlayerPlaying = true;
                MPlayer.Play();
                // A zero slider, as after launch, means the position is restored from the saved
                // time.
                if (ProgressSlider.Value == 0)
                {
                    MPlayer.Position = TimeSpan.FromMilliseconds(Properties.Settings.Default.PlayerTime);
                }
            }
            else
            {
                SliderTimer.Stop();
                Properties.Settings.Default.IsPlayerPlaying = false;
                MPlayer.Pause();
            }
        }

        #endregion Playlist Button Events

        #region Slider Events
        /// <summary>
        /// Guards against ProgressSlider_ValueChanged re-entering while it seeks.
        /// </summary>
        public bool IsSliderChanging { get; set; }
        private void ProgressSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only values changed with the mouse over the slider seek the media, so the timer
            // writing Value does not seek back.
            if (ProgressSlider.IsMouseOver)
            {
                if (MPlayer.Position.TotalMilliseconds != ProgressSlider.Value)
                {
                    if (IsSliderChanging)
                    {
                        return;
                    }
                    if (TotalTime.TotalMilliseconds > 0)
                    {
                        IsSliderChanging = true;
                        MPlayer.Position = TimeSpan.FromMilliseconds(ProgressSlider.Value);
                        Properties.Settings.Default.PlayerTime = ProgressSlider.Value;
                        if (!SliderTimer.IsEnabled)
                        {
                            SliderTimer.Start();
                        }
                    }
                    IsSliderChanging = false;
                }
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            PlayNext();
        }

        /// <summary>
        /// Last shuffle pick, starting from the saved index; it carries over between calls.
        /// </summary>
        private int random=Properties.Settings.Default.PlaylistSelectedIndex;
        /// <summary>
        /// Moves the saved index to the next track and resets the saved time to zero; the shuffle
        /// setting decides between a random pick and the following index.
        /// </summary>
        public void PlayNext()
        {   
            Properties.Settings.Default.PlayerTime = 0;
            int index = Properties.Settings.Default.PlaylistSelectedIndex;
            
            if (Properties.Settings.Default.IsShuffleEnabled)
            {
                Random rnd = new Random();
                if (Playlist.Items.Count > 1)
                {
                    // Draws only while the pick equals the current index or is -1, so a stored
                    // pick that already differs is reused. Example: 3 items, index 1 and pick 1
                    // keeps drawing until 0 or 2 comes up.
                    while (index == random || random == -1)
                    {
                        random = rnd.Next(0, Playlist.Items.Count);
                    }
                    Properties.Settings.Default.PlaylistSelectedIndex = random;
                }
                else if (Playlist.Items.Count > 0)
                {
                   // With one item, PlayPrev sends 0 through -1 back to 0, so the same track is
                   // chosen again.
                   PlayPrev();
                }
               
            }
            else
            {
                if (Playlist.Items.Count > 0)
                {
                    // Example: index 2 of 5 becomes 3; an unset index of -1 becomes 0.
                    if (index + 1 < Playlist.Items.Count)
                    {
                        Properties.Settings.Default.PlaylistSelectedIndex = index + 1;
                    }
                    else
                    {
                        if (index > -1)
                        {
                            
                            // Wrapping to the start goes through -1, so the saved value changes
                            // even when the list has a single item.
                            Properties.Settings.Default.PlaylistSelectedIndex = -1;
                            Properties.Settings.Default.PlaylistSelectedIndex = 0;
                        }
                    }
                }
            }
        }

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            PlayPrev();
        }

        /// <summary>
        /// Steps the saved index back one, wrapping from 0 (or -1) to the last item; it passes
        /// through -1 first so the value always changes.
        /// </summary>
        public void PlayPrev()
        {
            int index = Properties.Settings.Default.PlaylistSelectedIndex;
            Properties.Settings.Default.PlaylistSelectedIndex = -1;
            if ((index -= 1) > -1)
            {
                Properties.Settings.Default.PlaylistSelectedIndex = index--;
            }
            else
            {
                Properties.Settings.Default.PlaylistSelectedIndex = Playlist.Items.Count - 1;
            }

        }
        #endregion Slider Events

        #region Register NotifyPropertyChanged
        /// <summary>
        /// Raised by FilesAddedCount and TotalFilesCount with their own names.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Register NotifyPropertyChanged

        /// <summary>
        /// Runs once at launch: it restores the saved position, starts paused, and unhooks itself
        /// so later loads keep the current position.
        /// </summary>
        private void Playlist_OnLaunchLoaded(object sender, RoutedEventArgs e)
        {
            MPlayer.Position = TimeSpan.FromMilliseconds(Properties.Settings.Default.PlayerTime);
            Properties.Settings.Default.IsPlayerPlaying=false;
            Playlist.Loaded -= Playlist_OnLaunchLoaded;
        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Makes the adorner layer above cb fully transparent, hiding anything drawn in it.
        /// </summary>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Documents.AdornerLayer.GetAdornerLayer(cb).Opacity = 0;
        }

        /// <summary>
        /// The toggle button's state change runs the same logic as the play button's click.
        /// </summary>
        private void PlayPauseButton_IsOnChanged(object sender, EventArgs e)
        {
            TogglePlayer();
        }

      

        private void ShuffleBtn_IsOnChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Letter keys jump to a title starting with that letter; Key.ToString gives an upper-case
        /// name such as "A", and StartsWith is case-sensitive.
        /// </summary>
        private void Playlist_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key >= Key.A && e.Key <= Key.Z)
            {
               
                var searchLetter = e.Key.ToString();
               var collection = Playlist.ItemsSource as ObservableCollection<PlaylistModel>;
                PlaylistModel res = null;
                // With no selection, the first title in source order starting with the letter is
                // used.
                if (Playlist.SelectedItem == null) //find the first item in our list
                    res = collection.Where(x => x.Title.StartsWith(searchLetter)).FirstOrDefault();
                else if (Playlist.Items.Count > 0)
                {
                    string CurrentName = (Playlist.Items[0] as PlaylistModel).Title;
                    // Otherwise only titles that sort after the title of the list's first item are
                    // searched; the result is scrolled to and focused, and the selection itself is
                    // not set here.
                    res = collection.Where(x => x.Title.CompareTo(CurrentName) > 0).ToList().Where(x => x.Title.StartsWith(searchLetter)).FirstOrDefault();
                }
                BringSelectionIntoView(res);
            }
        }

    }

    /// <summary>
    /// Has no members beyond an empty constructor.
    /// </summary>
    internal class BasePlayer
    {
        public BasePlayer()
        {

        }
    }
}
