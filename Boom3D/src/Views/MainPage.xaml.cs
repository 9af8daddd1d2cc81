/*
 * Hosts the main window's page and connects the view model, the hotkey actor and the audio effect
 * controller, all taken from ServiceProvider, to the page's equalizer, effect sliders, device
 * lists, onboarding hints, driver overlay and trial prompts. The constructor subscribes every
 * handler and stores the page in the static Instance field. It also schedules the trial dialog 15
 * seconds later. An equalizer change starts at the wave slider, a preset pick or a hotkey, updates
 * the Equalizers sliders, and reaches the engine through SetEqualizerEffect or InitEqualizer. Most
 * features are gated on License flags, and the button chosen in a modal DialogBox decides the next
 * step. The view model lives in a static field, so the static ChangeWindowSize and every handler
 * share the model resolved by the latest constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Text;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Boom3D.Controls;
using Boom3D.Dialogs;
using Boom3D.Helpers;
using Boom3D.Pages;
using Foundation.Core;
using JalnoZa.Logger;
using Loc;
using WinRT.Interop; 
using WpfAnimatedGif; 
using JalnoZa.Common;

namespace Boom3D.Views
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Guards against stacking repair windows when EngineError fires again while one is open.
        /// It is cleared just before ShowDialog and set back to true when that window closes.
        /// </summary>
        private bool canShowDriverRepair = true;        
        /// <summary>
        /// Static so the static ChangeWindowSize can read it. The constructor assigns it before its
        /// own ChangeWindowSize call, which would otherwise dereference null.
        /// </summary>
        private static MainViewModel viewModel;
        /// <summary>
        /// Set at the end of construction, so it refers to the most recently built page.
        /// </summary>
        internal static MainPage Instance;

        /// <summary>
        /// Set once the user accepts the equalizer limit prompt, so later moves past the limit go
        /// through without asking. CancelEqualizerChange and most AddEqualizer paths clear it
        /// again.
        /// </summary>
        private bool IsAllowedToChange;
        /// <summary>
        /// True only while DynamicWaveSlider_ValueChanged writes the old value back, so the change
        /// event raised by that write is ignored.
        /// </summary>
        private bool isResettingWaveSlider;
        /// <summary>
        /// Makes AnimateHelperText switch the visual state only on its first call for this page.
        /// </summary>
        private bool VIEW_TEXT_FLAG;
        readonly IAnalytics _analyticsLogger;
        private readonly AudioEffectController audioEffectController;

        /// <summary>
        /// Drop-down index captured before a preset change, so UpdateDropDown can fall back to it
        /// when the new pick is refused.
        /// </summary>
        private int OldIndex;

        private ILogger _fileLogger;

        public MainPage()
        {
            // Resolved before InitializeComponent so that a failure there can be recorded.
            _analyticsLogger = ServiceProvider.Get<IAnalytics>();
            try
            {
                // A failure here is only recorded, and construction carries on with the rest of
                // the wiring.
                InitializeComponent();
            }
            catch (Exception e)
            {                
                _analyticsLogger.RecordError("InitializeComponent " + e.Message, e.InnerException);
                _analyticsLogger.RecordError("InitializeComponent " + e.Message, e);
            }
           
            // Marks the first run as finished as soon as this page is built.
            Settings.Default.IsFirstRun = false;
            
            viewModel = ServiceProvider.Get<MainViewModel>();

            // Global hotkeys reach HotkeyActor_Acted through this subscription.
            ServiceProvider.Get<IHotkeyActor>().Invoked += HotkeyActor_Acted;

            // Set after the view model is resolved so that XAML bindings resolve against it.
            DataContext = viewModel;

            _fileLogger = ServiceProvider.Get<ILogger>();
            
            _fileLogger.RecordEvent(nameof(MainPage) + "()");

            Instance = this;

            audioEffectController = ServiceProvider.Get<AudioEffectController>();
            // Engine errors open the driver repair window through
            // AudioEffectController_EngineError.
            audioEffectController.EngineError += AudioEffectController_EngineError;

            // Registers the controller's effect definition, by class id and properties, on the
            // boomPlayer element.
            boomPlayer.AddAudioEffect(audioEffectController.EffectDefinition.ActivatableClassId, false,
                                audioEffectController.EffectDefinition.Properties);

            viewModel.OnMiniModeChanged += ViewModel_OnMiniModeChanged;

            viewModel.DriverInstallComplete += ViewModel_DriverInstallComplete;      

            DynamicWaveSlider.SliderValueChanged += DynamicWaveSlider_ValueChanged;

            // ShowTrialDialog runs once, 15,000 ms after construction.
            TimedAction.ExecuteWithDelay(ShowTrialDialog, 15 * 1000); // 15 sec

            // Sizes the window to match the current IsMiniMode when the page starts.
            ChangeWindowSize();
        }

        private void ViewModel_DriverInstallComplete(object sender, EventArgs e)
        {
            // The close button is hidden so the dialog ends through one of its two buttons.
            DialogBoxResult result = new Dialogs.DialogBox(LocStrings.DriverInstalled + "\n" + LocStrings.RestartPCMsg, DialogBoxButtons.PrimarySecondary,
                "", LocStrings.RelaunchAppText, LocStrings.RestartPCText)
            {
                CanShowCloseButton = false
            }.ShowDialog();
            if (result == DialogBoxResult.PrimaryButton)
            {
                // Starts a new instance of the application and then shuts down the current WPF
                // application.
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
            }
            else if (result == DialogBoxResult.SecondaryButton)
            {
                // Runs the Windows shutdown command with /r (restart) and /t 0 (no delay), then
                // closes the application.
                Process.Start("shutdown", "/r /t 0");
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void AudioEffectController_EngineError(object sender, EventArgs e)
        {
            if (canShowDriverRepair)
            {
                // The repair window is modal, so this handler does not return until the window
                // closes.
                DriverWindow driverWindow = new DriverWindow(DriverAction.Repair);
                driverWindow.Closed += (s, a) => { canShowDriverRepair = true; };
                canShowDriverRepair = false;
                driverWindow.ShowDialog();
            }
        }

        private void ViewModel_OnMiniModeChanged(object sender, bool e)
        {
            ChangeWindowSize();
        }

        /// <summary>
        /// Applies one hotkey action. Each branch checks the license and the audio-on setting
        /// itself, and all return early when BoomHelper reports a changed date or time.
        /// </summary>
        private void HotkeyActor_Acted(ServiceName service)
        {
            //disable hotkey funtionality if date or time is changed
            if (BoomHelper.IsDateTimeChanged())
                return;

            // The static model can still be null when a hotkey fires before any page has been
            // constructed.
            if (viewModel == null)
                return;
            if (service == ServiceName.PowerButton)
            {
                // The power hotkey works unless the license is expired and the user has not
                // joined.
                if (!viewModel.Store.License.IsExpired || viewModel.Store.License.HasJoined)
                {
                    // The property is flipped first, then the toggle command runs. The indicator
                    // is then created with a fixed code.
                    viewModel.IsBoomAudioOn = !viewModel.IsBoomAudioOn;
                    viewModel.ToggleBoomCommand.Execute(null);
                    new HotkeyIndicator(9001);
                }
            }
            else if (service == ServiceName.Boom3DButton)
            {
                // The 3D hotkey needs audio switched on and an unexpired license. Having joined
                // does not lift this check.
                if (Settings.Default.IsBoomAudioOn && !viewModel.Store.License.IsExpired)
                {
                    viewModel.AudioEffectViewModel.Is3DSurroundOn = !viewModel.AudioEffectViewModel.Is3DSurroundOn;
                    new HotkeyIndicator(9002);
                }
            }
            else if (service == ServiceName.EqualizerButton)
            {
                if (Settings.Default.IsBoomAudioOn)
                {
                    // Expired users who have not joined cannot toggle the equalizer. Expired users
                    // who have joined can.
                    if ((viewModel.Store.License.IsExpired && !viewModel.Store.License.HasJoined))
                        return;                    

                    Settings.Default.Equalizer.IsEqualizerOn = !Settings.Default.Equalizer.IsEqualizerOn;
                    // Reapplies the equalizer after the on/off flag changes so the engine follows
                    // the new state.
                    audioEffectController.InitEqualizer();
                    // The indicator is shown only when a preset other than index 0 is selected.
                    if (Settings.Default.Equalizer.EqualizerSelectedIndex != 0)
                        new HotkeyIndicator(9003);
                }
            }
            else if (service == ServiceName.EqualizerPresetButton)
            {
                if (Settings.Default.IsBoomAudioOn)
                {
                    // Preset cycling is refused on any expired license, whether or not the user
                    // has joined.
                    if (viewModel.Store.License.IsExpired)
                        return;
                    
                    // Wraps around: with 5 items, index 4 goes to 0. The indicator gets the new
                    // index. The drop-down is bound to the index, so the preset is applied as a
                    // selection in the drop-down applies it.
                    if (Settings.Default.Equalizer.EqualizerSelectedIndex < EqualizerDropDown.EQList.Items.Count - 1)
                    {
                        Settings.Default.Equalizer.EqualizerSelectedIndex++;
                    }
                    else
                    {
                        Settings.Default.Equalizer.EqualizerSelectedIndex = 0;
                    }

                    new HotkeyIndicator(Settings.Default.Equalizer.EqualizerSelectedIndex);
                }
            }
            else if(service is ServiceName.OutputDeviceButton)
            {
                // Moves to the next output device in the list, wrapping at the end.
                SwitchOD();
            }
        }

        /// <summary>
        /// Runs once from the delayed timer and picks a prompt by DaysUsed, unless the license is
        /// purchased. Days 3, 9, 14 and 15 prompt users who are not logged in, once each, because
        /// the Offer flag is cleared before the dialog appears. Day 16 prompts those users and
        /// opens the expiry page on every launch. Days 30 and 31 prompt logged-in users. Day 30 is
        /// once only, day 31 is every launch. Any other day shows nothing. Example: DaysUsed 9,
        /// logged out, ShowDay09 true: the flag becomes false and the dialog shows; a later launch
        /// on day 9 shows nothing.
        /// </summary>
        internal void ShowTrialDialog()
        {
            if (viewModel.Store.License.IsPurchased) return;
            
            switch (viewModel.Store.License.DaysUsed)
            {
                case 3:
                    if (viewModel.Store.License.IsLoggedIn || !viewModel.Settings.Offer.ShowDay03) break;
                    viewModel.Settings.Offer.ShowDay03 = false;
                    ShowTrialDialog(LocStrings.PopupDay3Title, LocStrings.PopupDay3Message);
                    break;
                case 9:
                    if (viewModel.Store.License.IsLoggedIn || !viewModel.Settings.Offer.ShowDay09) break;
                    viewModel.Settings.Offer.ShowDay09 = false;
                    ShowTrialDialog(LocStrings.PopupDay9Title, LocStrings.PopupDay9Message);
                    break;
                case 14:
                    if (viewModel.Store.License.IsLoggedIn || !viewModel.Settings.Offer.ShowDay14) break;
                    viewModel.Settings.Offer.ShowDay14 = false;
                    ShowTrialDialog(LocStrings.PopupDay14Title, LocStrings.PopupDay14Message);
                    break;
                case 15:
                    if (viewModel.Store.License.IsLoggedIn || !viewModel.Settings.Offer.ShowDay15) break;
                    viewModel.Settings.Offer.ShowDay15 = false;
                    ShowTrialDialog(LocStrings.PopupDay1530Title, LocStrings.PopupDay15Message);
                    break;
                case 16:
                    if (viewModel.Store.License.IsLoggedIn) break;
                    // Day 16 has no Offer flag, so the page and the dialog come back on every
                    // launch that day.
                    LibraryHelper.StartDefaultBrowser(Constants.TrialExpiredWebpageUrl);
                    ShowTrialDialog(LocStrings.YourTrialHasExpiredText,LocStrings.PopupDay16Message);
                    break;
                case 30:
                    // This condition is the reverse of the earlier days: day 30 is only for
                    // logged-in users.
                    if (!viewModel.Store.License.IsLoggedIn || !viewModel.Settings.Offer.ShowDay30) break;
                    viewModel.Settings.Offer.ShowDay30 = false;
                    ShowTrialDialog(LocStrings.PopupDay1530Title, LocStrings.PopupDay30Message);
                    break;
                case 31:
                    if (viewModel.Store.License.IsLoggedIn)
                    {
                        LibraryHelper.StartDefaultBrowser(Constants.TrialExpiredWebpageUrl);
                        ShowTrialDialog(LocStrings.YourTrialHasExpiredText, LocStrings.PopupDay31Message);
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks the buttons by login state. Users who are not logged in get Buy plus Sign up.
        /// Logged-in users get Buy only.
        /// </summary>
        private void ShowTrialDialog(string title, string message)
        {
            if (!viewModel.Store.License.IsLoggedIn)
            {
                var result = new Dialogs.DialogBox(message, DialogBoxButtons.PrimarySecondary,
                        title, LocStrings.BuyText, LocStrings.SignupText).ShowDialog();
                if (result == DialogBoxResult.PrimaryButton)
                {
                    viewModel.Purchase();
                }
                else if (result == DialogBoxResult.SecondaryButton)
                {
                    // Brings the main window to the front before navigating, so the sign-up check
                    // page is visible.
                    System.Windows.Application.Current.MainWindow?.Activate();
                    NavigationService.Navigate(new CheckAccountPage(AccountPage.CheckSignup));
                }
            }
            else
            {
                if (viewModel.Store.License.IsLoggedIn)
                {
                    var result = new Dialogs.DialogBox(message, DialogBoxButtons.Primary,
                        title, LocStrings.BuyText).ShowDialog();
                    if (result == DialogBoxResult.PrimaryButton)
                    {
                        viewModel.Purchase();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on changes made while the pointer is over the slider. Values set from code,
        /// including the write-back below, do nothing here.
        /// </summary>
        public void DynamicWaveSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DynamicWaveSlider.IsMouseOver && !isResettingWaveSlider)
            {
                bool isLimitPromptShown = false;
                if (Equalizers.IsChanging())
                {
                    // The limits are compared after subtracting 12, and a step is caught when it
                    // starts within 1 of that edge and moves outward. Example: if the upper limit
                    // were 24, the edge is (24 − 12) − 1 = 11, so a move from 11.5 to 12 would
                    // prompt.
                    if ((e.OldValue > ((DynamicWaveSlider.EqualizerSliderUpperLimit - 12) - 1) && e.NewValue > e.OldValue) ||
                    (e.OldValue < ((DynamicWaveSlider.EqualizerSliderLowerLimit - 12) + 1) && e.NewValue < e.OldValue))
                    {
                        if (!IsAllowedToChange)
                        {
                            // When the prompt appears, this move is not passed to Equalizers even
                            // if the user accepts it. Accepting only lets later moves through.
                            isLimitPromptShown = true;
                            if (new Dialogs.DialogBox(LocStrings.EqProportionBodyText, DialogBoxButtons.PrimarySecondary
                                , LocStrings.EqProportionTitleText, LocStrings.OkGotItText).ShowDialog() == DialogBoxResult.PrimaryButton)
                            {
                                IsAllowedToChange = true;
                            }
                        }
                    }
                }
                if (!isLimitPromptShown)
                {
                    if (!viewModel.Store.License.IsExpired)
                    {
                        // Focus moves to the preset drop-down before the slider change is applied.
                        Keyboard.Focus(EqualizerDropDown);
                        Equalizers.WaveSliderChanged(e.NewValue, e.OldValue);
                    }
                    else
                    {
                        // On an expired license the premium prompt appears, and the slider is put
                        // back to its old value whichever button the user picks.
                        if (new Dialogs.DialogBox(LocStrings.JoinBoomEffectPromptText,
                                DialogBoxButtons.PrimarySecondary, LocStrings.PremiumFeatureText,
                                LocStrings.BuyText, LocStrings.LaterText).ShowDialog() == DialogBoxResult.PrimaryButton)
                        {
                            NavigationService.Navigate(new CheckAccountPage(AccountPage.CheckUnlock));

                        }
                        isResettingWaveSlider = true;
                        try
                        {
                            DynamicWaveSlider.SliderValue = e.OldValue;
                        }
                        finally
                        {
                            isResettingWaveSlider = false;
                        }
                    }
                }

                // The engine is refreshed after every pointer-driven change, including moves that
                // were blocked or reverted.
                audioEffectController.SetEqualizerEffect();
            }
        }

        #region event handler

        /// <summary>
        /// Check/update popup on navigation to MainPage
        /// </summary>
        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            _fileLogger.RecordEvent(nameof(MainGrid_Loaded) + "()");

            OutputDevicesPopup.IsOpen = true;   //Needed for proper initialization of popup control with ListBox.init (used for scrolling to near by pixels)
            OutputDevicesPopup.IsOpen = false;
            // Makes bound views re-read the view model each time the page loads.
            viewModel.RaiseOnPropertyChanged();

            // Removes the page that led here from the journal, so Back cannot return to it.
            if (NavigationService.CanGoBack)
                NavigationService.RemoveBackEntry();
        }
        /// <summary>
        /// Dragging the title bar moves the whole main window.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => System.Windows.Application.Current.MainWindow?.DragMove();

        internal void DropDownObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _fileLogger.RecordEvent(nameof(DropDownObject_SelectionChanged) + "()");
            
            // Passes the selected item of the list that raised the event to the preset update.
            UpdateEqualizerAndDropDown((sender as ListBox).SelectedItem as DropDownModel);
        }

        /// <summary>
        /// Applies a preset's values to the sliders, unless the license is expired and the user has
        /// joined. In that case only presets with EQIndex 4, 17 or 0 apply. For any other pick the
        /// stored selection index is reset instead.
        /// </summary>
        private void UpdateDropDown(DropDownModel item = null, ActionType CallType = ActionType.Automatic)
        {
            _fileLogger.RecordEvent(nameof(UpdateDropDown) + "()");

            if (item == null) return;
            if (viewModel.Store.License.IsExpired && viewModel.Store.License.HasJoined &&
                item.EQIndex != 4 && item.EQIndex != 17 && item.EQIndex != 0)
            {
                // Returns to the previous index only if it was 1, 23 or 0. Any other previous
                // index resets the selection to 0.
                if (OldIndex == 1 || OldIndex == 23 || OldIndex == 0)
                    Settings.Default.Equalizer.EqualizerSelectedIndex = OldIndex;
                else
                    Settings.Default.Equalizer.EqualizerSelectedIndex = 0;
            }
            else
            {
                Equalizers.UpdateSliderValues(item);
            }
        }
        /// <summary>
        /// Order matters here. The old index is recorded before anything changes, the wave slider
        /// is zeroed, the sliders are loaded, and only then is the equalizer re-initialised and the
        /// title saved through the app volume model.
        /// </summary>
        internal void UpdateEqualizerAndDropDown(DropDownModel item,
                                                    ActionType actionType = ActionType.Automatic)
        {
            _fileLogger.RecordEvent(nameof(UpdateEqualizerAndDropDown) + "()", item?.Title);
            if (item == null ) return;

            OldIndex = EqualizerDropDown.SelectedIndex;
            DynamicWaveSlider.SliderValue = 0;
            UpdateDropDown(item, actionType);

            audioEffectController.InitEqualizer();
            
            // Only the preset whose Text is "Game" also gets the equalizer effect pushed right
            // after initialisation.
            if (item.Text == "Game")
            {
                audioEffectController.SetEqualizerEffect();
            }
            viewModel.AppVolumeViewModel.UpdateEqualizerData_DB(item.Title);
        }
        internal void EqualizerUpdateCancel()
        {
            _fileLogger.RecordEvent(nameof(EqualizerUpdateCancel) + "()");

            // Stepping through index 0 and back changes the index twice, so anything bound to it
            // sees a fresh selection of the same preset. If the index is already 0, neither
            // assignment changes it.
            int selectedIndex = EqualizerDropDown.SelectedIndex;
            EqualizerDropDown.SelectedIndex = 0;
            EqualizerDropDown.SelectedIndex = selectedIndex;
            CancelEqualizerChange();
        }

        /// <summary>
        /// The onboarding hints form a chain: speaker type leads to output device, which leads to
        /// surround button, which leads to music radio. Each click shows the next hint.
        /// </summary>
        private void SpeakerTypeHint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stored in settings, so the speaker type hint is not offered again.
            Settings.Default.Onboarding.CanShowSpeakerTypeHint = false;
            OutputDeviceHint.Visibility = Visibility.Visible;
        }

        private void SurroundHint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {           
            // Hides the hint for this session only; no setting is changed.
            SurroundHint.Visibility = Visibility.Collapsed;
        }

        private void SurroundScreenHint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stored in settings, so the surround screen hint stays hidden later on.
            Settings.Default.Onboarding.CanShowSurroundScreenHint = false;
            SurroundScreenHint.Visibility = Visibility.Collapsed;
        }

        private void OutputDeviceHint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {           
            OutputDeviceHint.Visibility = Visibility.Collapsed;            
            SurroundButtonHint.Visibility = Visibility.Visible;
        }

        private void SurroundButtonHint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            MusicRadioHint.Visibility = Visibility.Visible;           
            SurroundButtonHint.Visibility = Visibility.Collapsed;
        }

        private void MusicRadioHint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {           
            MusicRadioHint.Visibility = Visibility.Collapsed;
        }

        private void CloseGifButton_Click(object sender, RoutedEventArgs e)
        {
            editEqHintPanel.Visibility = Visibility.Collapsed;
            // Stored in settings, so Equalizers_EqualizerSliderThumbEnter no longer shows the GIF
            // hint.
            Settings.Default.Onboarding.CanShowEditEqualizerHint = false;
        }

        private void Equalizers_PopupTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any text change in the equalizer popup switches the drop-down out of edit mode.
            EqualizerDropDown.IsEditable = false;
        }
        private void PlaybackDeviceList_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the current device in view and gives the list keyboard focus when it loads.
            PlaybackDeviceList.ScrollIntoView(PlaybackDeviceList.SelectedItem);
            Keyboard.Focus(PlaybackDeviceList);
        }
        private void PlaybackDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.DevicesViewModel.PlaybackDeviceSelectionCommand.Execute(null);
        }
        private void OutputDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.DevicesViewModel.OutputDevicesSelectionCommand.Execute(null);
        }
        private void PlaybackDevicesBtn_Click(object sender, RoutedEventArgs e)
        {
            // The popup opens before the scroll, so the list is shown by the time it scrolls to
            // the selection.
            PDPopup.IsOpen = true;
            PlaybackDeviceList.ScrollIntoView(PlaybackDeviceList.SelectedItem);
        }

        private void PDLeftButton_Click(object sender, RoutedEventArgs e)
        {
            // The left and right arrows jump to the first or last device and swap which arrow is
            // visible. PlaybackDeviceList_ScrollChanged then corrects them to the actual offset.
            PlaybackDeviceList.ScrollIntoView(PlaybackDeviceList.Items[0]);
            PDRightButton.Visibility = Visibility.Visible;
            PDLeftButton.Visibility = Visibility.Collapsed;
        }

        private void PDRightButton_Click(object sender, RoutedEventArgs e)
        {
            PlaybackDeviceList.ScrollIntoView(PlaybackDeviceList.Items[PlaybackDeviceList.Items.Count - 1]);
            PDRightButton.Visibility = Visibility.Collapsed;
            PDLeftButton.Visibility = Visibility.Visible;
        }

        private void PDCloseButton_Click(object sender, RoutedEventArgs e)
        {
            PDPopup.IsOpen = false;
        }

        /// <summary>
        /// Shows each arrow only where there is more to scroll to. When the content fits, the
        /// offset and ScrollableWidth are both 0, so both arrows are hidden.
        /// </summary>
        private void PlaybackDeviceList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = LibraryHelper.GetScroll(PlaybackDeviceList);
            if (scrollViewer == null) return;

            if (e.HorizontalOffset == scrollViewer.ScrollableWidth)
            {
                PDRightButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                PDRightButton.Visibility = Visibility.Visible;
            }
            if (e.HorizontalOffset == 0)
            {
                PDLeftButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                PDLeftButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Switch to the next output device (hotkey)
        /// </summary>
        private void SwitchOD()
        {
            _fileLogger.RecordEvent(nameof(SwitchOD) + "()");

            OutputDevicesPopup.IsOpen = true; //Needed for proper initialization of popup control with ListBox.init (used for scrolling to near by pixels)
            OutputDevicesPopup.IsOpen = false;

            // Wraps to the start. Example: with 3 devices, index 2 becomes 0 and index 1 becomes
            // 2.
            if ((OutputDevices.SelectedIndex + 1) >= OutputDevices.Items.Count)
                OutputDevices.SelectedIndex = 0;
            else
                ++OutputDevices.SelectedIndex;
        }

        /// <summary>
        /// Reloads the sliders from the selected preset and clears IsAllowedToChange, so the next
        /// edit past the limit prompts again. Clearing IsSliderValueChanged first makes the reload
        /// read the stored preset, and through the drop-down's IsEditable binding closes the title box.
        /// </summary>
        internal void CancelEqualizerChange()
        {
            _fileLogger.RecordEvent(nameof(CancelEqualizerChange) + "()");

            DynamicWaveSlider.SliderValue = 0;
            IsAllowedToChange = false;
            Equalizers.IsSliderValueChanged = false;
            DropDownModel selectedItem = EqualizerDropDown.EQList.SelectedItem as DropDownModel;
            Equalizers.UpdateSliderValues(selectedItem);
            // Pushes the reloaded preset values to the engine, so what is heard matches the
            // restored sliders.
            audioEffectController.SetEqualizerEffect();
        }

        internal void AddEqualizer()
        {
            _fileLogger.RecordEvent(nameof(AddEqualizer) + "()");

            int selectedIndex = EqualizerDropDown.SelectedIndex;
            // Saves the drop-down text as the preset title. The second argument is the item count
            // plus 1000, so 20 items give 1020.
            Status result = Equalizers.AddOrUpdateEqualizer(EqualizerDropDown.Text, EqualizerDropDown.EQList.Items.Count + 1000);
            switch (result)
            {
                // The New result skips the reset below; focus goes back to the title box so the
                // user can keep editing.
                case Status.New:
                    break;
                case Status.Replace:
                    EqualizerDropDown.UpdateItems(false);
                    break;
                case Status.Cancel:
                    // Cancel selects index 0 here, and the code after the switch restores the
                    // saved index, forcing a fresh selection the same way EqualizerUpdateCancel
                    // does.
                    EqualizerDropDown.SelectedIndex = 0;
                    break;
                case Status.None:
                    // None refreshes the list, selects index 0 and logs the equalizer state and
                    // the values of the item now selected. It returns before IsAllowedToChange is
                    // cleared.
                    EqualizerDropDown.UpdateItems(false);
                    EqualizerDropDown.SelectedIndex = 0;
                    DropDownModel selectedItem = EqualizerDropDown.EQList.SelectedItem as DropDownModel;
                    var parameters = new Dictionary<string, object>
                    {
                        {
                            LogConstant.Property.EQState, Settings.Default.Equalizer.IsEqualizerOn ? "ON" : "OFF"
                        },

                        { LogConstant.Property.EQValues, selectedItem.Values }
                    };
                    _analyticsLogger.RecordEvent(LogConstant.Event.PresetSaved, parameters);

                    return;
            }
            // For Replace and Cancel, the previous selection is restored, pending edits are
            // dropped, the edit box is hidden and the wave slider is zeroed.
            if (result != Status.New)
            {
                EqualizerDropDown.SelectedIndex = selectedIndex;
                CancelEqualizerChange();
                EqualizerDropDown.EditBoxVisibility(false);
                DynamicWaveSlider.SliderValue = 0;
            }
            if (result == Status.New)
                EqualizerDropDown.SetFocusOnTitleBox();
            IsAllowedToChange = false;
        }

        public void AnimateHelperText()
        {
            if (!VIEW_TEXT_FLAG)
            {
                // Moves ParentGrid to the normal visual state with a transition, the first time
                // only.
                VisualStateManager.GoToElementState(ParentGrid, VisualStateNormal.Name, true);
                VIEW_TEXT_FLAG = true;
            }
        }

        private void FPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Puts the caret at the start of the feedback e-mail box whenever the panel's
            // visibility changes.
            FeedbackEmailTb.CaretIndex = 0;
        }
        private void DriverInstStepsSP_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ToggleDriverInstVideo();
        }
        /// <summary>
        /// Plays the install steps video from the start only when both the steps panel and the
        /// driver overlay are visible; otherwise it stops the video. Because MediaEnded calls this
        /// again, the video loops for as long as both stay visible.
        /// </summary>
        private void ToggleDriverInstVideo()
        {
            if (DriverInstStepsSP.IsVisible && DriverNotInstalledOverlay.IsVisible)
            {
                DriverInstStepsME.Position = TimeSpan.Zero;
                DriverInstStepsME.Play();
            }
            else
            {
                DriverInstStepsME.Stop();
            }
        }
        private void DriverInstStepsME_MediaEnded(object sender, RoutedEventArgs e)
        {
            ToggleDriverInstVideo();
        }
        private void VolumeButton_Click(object sender, RoutedEventArgs e)
        {
            // Flips mute from the controller's current state, not from the button's state.
            audioEffectController.SetMute(!audioEffectController.IsMute);
        }
        private void OutputDevicesButton_Click(object sender, RoutedEventArgs e)
        {           
            OutputDevicesPopup.IsOpen = true;
            if (OutputDevices.SelectedItem != null)
            {
                OutputDevices.ScrollIntoView(OutputDevices.SelectedItem);
            }
        }
        /// <summary>
        /// Each time the hint appears, the GIF is loaded from the application's resources and
        /// played. When the hint hides, the animation controller is disposed. The controller may be
        /// null, hence the null checks.
        /// </summary>
        private void EditEqualizerHintVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {            
            if ((bool)e.NewValue) // Visible
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Boom3D;component/resources/eq_edit.gif");
                image.EndInit();

                ImageBehavior.SetAnimatedSource(gifImage, image);
                var controller = ImageBehavior.GetAnimationController(gifImage);
                controller?.Play();
            }
            else
            {
                var controller = ImageBehavior.GetAnimationController(gifImage);
                controller?.Dispose();
            }
        }
        private void OnInstallDriverButtonClick(object sender, RoutedEventArgs e)
        {            
            // SetCurrentValue changes the visibility without replacing any binding on the
            // property.
            DriverNotInstalledOverlay.SetCurrentValue(VisibilityProperty, Visibility.Visible);
        }

        private void OnCloseDriverInstallOverlaysClick(object sender, RoutedEventArgs e)
        {
            DriverNotInstalledOverlay.SetCurrentValue(VisibilityProperty, Visibility.Collapsed);
        }

        private void AirBoomBtn_Click(object sender, RoutedEventArgs e)
        {
            AirBoomPopup.IsOpen = true;
        }

        private async void PairBtBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows Bluetooth settings page through the URI launcher.
            var bluetoothLaunched = await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:bluetooth"));
        }

        #region buttons

        private void RegisterToggleButton_Click(object sender, RoutedEventArgs e)
        {
            //hide mini-mode view
            viewModel.IsMiniMode = false;
            //unregister
            if (new Dialogs.DialogBox(LocStrings.UnregisterMsgText, DialogBoxButtons.PrimarySecondary
                                                                          , LocStrings.UnregisterMsgTitle,
                                                                            LocStrings.UnregisterText).ShowDialog() ==
                DialogBoxResult.PrimaryButton)
            {
                viewModel.UnregisterCommand?.Execute(null);
            }
        }

        private void OnAccountButtonClick(object sender, RoutedEventArgs e)
        {
            // Logged-in users go to the profile page; everyone else goes to the account launch
            // page.
            if (viewModel.Store.License.IsLoggedIn)
            {
                NavigationService.Navigate(new ProfilePage());
            }
            else
            {
                NavigationService.Navigate(new LaunchAccountPage());
            }
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            MoreMenu.IsOpen = !MoreMenu.IsOpen;
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            // Navigation waits for CanNavigate, so an unsaved preset edit is either discarded or
            // blocks the move.
            if (CanNavigate())
            {
                NavigationService.Navigate(new AboutView());
            }
            
            // The analytics event is recorded even when the user stays on this page.
            _analyticsLogger.RecordEvent(LogConstant.Event.About);
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            if (CanNavigate())
            {
                NavigationService.Navigate(new SettingsView());
            }
            
            _analyticsLogger.RecordEvent(LogConstant.Event.Settings);
        }

        /// <summary>
        /// Returns true when no preset edit is pending, or when the user agrees to discard it. In
        /// that case the edit is reverted before returning. Returns false when the user chooses No.
        /// </summary>
        internal bool CanNavigate()
        {
            if (Equalizers.IsChanging())
            {
                if (new Dialogs.DialogBox(LocStrings.UnsavedPresetText,
                                 DialogBoxButtons.PrimarySecondary
                                 , "", LocStrings.YesText, LocStrings.NoText).ShowDialog() == DialogBoxResult.PrimaryButton)
                {
                    CancelEqualizerChange();
                    return true;
                }
                return false;
            }

            return true;
        }

        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            // The close event is logged before the unsaved-edit check, so it is recorded even when
            // the window stays open.
            _analyticsLogger.RecordEvent(LogConstant.Event.MainWindowClosed);
            if (CanNavigate())
            {
                viewModel.HideCommand?.Execute(this);
            }
        }
        private void RadioControl_PlaceholderClicked()
        {
            NavigationService.Navigate(new LaunchAccountPage());
        }

        private void Equalizers_EqualizerSliderThumbEnter(object sender, MouseEventArgs e)
        {
            // The GIF hint appears on thumb hover only while the onboarding flag is still set.
            if(Settings.Default.Onboarding.CanShowEditEqualizerHint)
                editEqHintPanel.Visibility = Visibility.Visible;
        }

        private void Equalizers_DbValueChanged(object sender, KeyEventArgs e)
        {
            EqualizerDropDown.SetFocusOnTitleBox();
        }
        private void Equalizers_SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            audioEffectController.SetEqualizerEffect();
        }
        private void EqualizerDropDown_ConfirmButtonClicked(object sender, RoutedEventArgs e)
        {
            AddEqualizer();
        }
        private void EqualizerTIButton_Click(object sender, RoutedEventArgs e)
        {
            audioEffectController.InitEqualizer();
        }
        private void AdvancedCheckBox_Click(object sender, RoutedEventArgs e)
        {
            audioEffectController.SetEqualizerEffect();
        }

        private void EqualizerDropDown_EqualizerItemClicked(object sender, MouseButtonEventArgs e)
        {
            _fileLogger.RecordEvent("EqualizerItem()");

           
            DropDownModel model;
            // The sender is either an EqualizerItem, whose DataContext holds the model, or the
            // model itself.
            if (sender is EqualizerItem item)
            {
                model = item.DataContext as DropDownModel;
            }
            else
            {
                model = sender as DropDownModel;
            }
            
            // Uses the same rule as UpdateDropDown: expired users who have joined only get presets
            // with EQIndex 4, 17 or 0 without a prompt.
            if (viewModel.Store.License.IsExpired && viewModel.Store.License.HasJoined &&
                model.EQIndex != 4 && model.EQIndex != 17 && model.EQIndex != 0)
            {
                DialogBoxResult result;
                // An active license gets a Later button, and choosing Later returns. Otherwise the
                // second button reads Try, and only Buy leads anywhere.
                if (viewModel.Store.License.IsActive)
                {
                    result = new Dialogs.DialogBox(LocStrings.JoinBoomEffectPromptText,
                                                DialogBoxButtons.PrimarySecondary, LocStrings.PremiumFeatureText,
                                                LocStrings.BuyText, LocStrings.LaterText).ShowDialog();
                    if (result == DialogBoxResult.SecondaryButton)
                        return;
                }
                else
                {
                    result = new Dialogs.DialogBox(LocStrings.JoinBoomEffectPromptText,
                                                DialogBoxButtons.PrimarySecondary, LocStrings.PremiumFeatureText,
                                                LocStrings.BuyText, LocStrings.TryText).ShowDialog();
                }
               
                if (result == DialogBoxResult.PrimaryButton)
                {
                    viewModel.Purchase();
                }
            }
        }
        private void EqualizerDropDown_CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            EqualizerUpdateCancel();
        }
        private void OnDownloadDriverBtnClick(object sender, RoutedEventArgs e)
        {
            _fileLogger.RecordEvent("DownloadDriver()");
           
            LibraryHelper.StartDefaultBrowser(Constants.DriverDownloadUrl);
            _analyticsLogger.RecordEvent(LogConstant.Event.DriverDownload);
        }
        private void AppLevelVolumeButton_Click(object sender, RoutedEventArgs e)
        {
            AppLevelVolumePopup.IsOpen = true;
        }
        /// <summary>
        /// As with the wave slider, only a change made under the pointer reaches the engine: the
        /// values bound at load leave the intensity that the current effect was started with. The
        /// knobs raise this with their gauge as sender, the pitch slider with itself.
        /// </summary>
        private void EffectSlider_ValueChanged(object sender, EventArgs e)
        {
            // Only a gauge or the pitch slider under the pointer yields a value. Any other sender,
            // or one not under the pointer, leaves it null and nothing runs.
            double? value = sender switch
            {
                RadialGauge gauge when gauge.IsMouseOver => gauge.SliderValue,
                PitchRadialSlider pitch when pitch.IsMouseOver => pitch.SliderValue,
                _ => null
            };
            if (value != null)
                viewModel.AudioEffectViewModel.UpdateIntensityCommand.Execute(value.Value);
        }
        private void IntensitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same pointer rule as the wave slider: only user-driven changes set the intensity.
            if (IntensitySlider.IsMouseOver)
                viewModel.AudioEffectViewModel.UpdateIntensityCommand.Execute(e.NewValue);
        }
        private void BassControlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Unlike intensity, the bass value is forwarded on every change, including values set
            // from code.
            viewModel.AudioEffectViewModel.BassSliderCommand.Execute(e.NewValue);
        }
        private void SurroundButtonObj_On3DSoundButtonPressed(object sender, EventArgs e)
        {
            AnimateHelperText();
            // The surround screen hint appears on each press until its onboarding flag is cleared.
            if (Settings.Default.Onboarding.CanShowSurroundScreenHint)
            {
                SurroundScreenHint.Visibility = Visibility.Visible;
            }
        }
        private void TrialButton_Click(object sender, RoutedEventArgs e)
        {
            // Purchased licenses never see this prompt.
            if(viewModel.Store.License.IsPurchased)
                return;

            if (!viewModel.Store.License.IsLoggedIn)
            {
                // Logged-out users are prompted only after the default trial has expired.
                // Logged-in users, in the else branch, only after the extended trial has expired.
                if (!viewModel.Store.License.IsDefaultTrialExpired)
                    return;

                var result = new Dialogs.DialogBox(LocStrings.ExtendTrialText,
                            DialogBoxButtons.PrimarySecondary, LocStrings.YourTrialHasExpiredText,
                            LocStrings.BuyText, LocStrings.SignupText).ShowDialog();
                if (result == DialogBoxResult.PrimaryButton)
                {
                    viewModel.PurchaseCommand?.Execute(null);
                }
                else if (result == DialogBoxResult.SecondaryButton)
                {
                    NavigationService.Navigate(new CheckAccountPage(AccountPage.CheckSignup));
                }

                // The outcome is logged even when the dialog is closed without a button; that case
                // counts as Skip.
                RecordExpiryPopupResult(result);
            }
            else
            {
                if (!viewModel.Store.License.IsExtendedTrialExpired)   
                    return;

                var result = new Dialogs.DialogBox(LocStrings.TrialExpiredText,
                            DialogBoxButtons.Primary, LocStrings.BuyText, LocStrings.BuyText).ShowDialog();
                if (result == DialogBoxResult.PrimaryButton)
                {
                    viewModel.PurchaseCommand?.Execute(null);
                }
                RecordExpiryPopupResult(result);

            }
        }

        /// <summary>
        /// Maps Secondary to SignUp, Primary to Buy and any other result to Skip, then logs the
        /// action together with DaysUsed.
        /// </summary>
        private void RecordExpiryPopupResult(DialogBoxResult dialogBoxResult)
        {
            var props = new Dictionary<string, object>
            {
                {
                    LogConstant.Property.Action,
                    dialogBoxResult == DialogBoxResult.SecondaryButton? LogConstant.UserAction_SignUp :
                    dialogBoxResult == DialogBoxResult.PrimaryButton? LogConstant.UserAction_Buy : LogConstant.UserAction_Skip
                },
                {
                    LogConstant.Property.Days,
                    viewModel.Store.License.DaysUsed
                }
            };

            _analyticsLogger.RecordEvent(LogConstant.Event.TrialExpiryPopup, props);
        }

        private void MiniButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the flag changes here; the resize comes from the OnMiniModeChanged handler that
            // the constructor subscribes.
            viewModel.IsMiniMode = !viewModel.IsMiniMode;            
        }

        /// <summary>
        /// Uses fixed sizes: 600×390 in mini mode and 868×650 otherwise. It needs both the static
        /// view model and Application.Current.MainWindow to be set.
        /// </summary>
        private static void ChangeWindowSize()
        {
            int newHeight;
            int newWidth;
            if (viewModel.IsMiniMode) // minimode
            {
                newWidth = 600;
                newHeight = 390;
            }
            else
            {
                newWidth = 868;
                newHeight = 650;
            }
            System.Windows.Application.Current.MainWindow.Width = newWidth;
            System.Windows.Application.Current.MainWindow.Height = newHeight;
        }

        #endregion
        #endregion
    }
}
