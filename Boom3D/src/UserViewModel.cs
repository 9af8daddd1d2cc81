/*
 * Runs the account and licensing side of the app's account panel. It covers e-mail, Google and
 * Facebook sign-in, sign-up, key and trial unlocking, and the expiry dialogs, and it switches Boom
 * audio effects on or off from the License flags exposed by the store. The constructor wires every
 * command to a handler and subscribes to a timer; each tick refreshes the user, revalidates the
 * purchase state and reapplies the expiry rules. Handlers report through ServerResponse, dialogs
 * and page changes made with GoToPage, which always shows the panel. _hasPurchased and _hasJoined
 * hold earlier License values, so the purchase analytics event and the joined dialog fire only
 * when those flags change from false to true.
 */
using AudioEngine.Audio;
using Boom3D.Store;
using Foundation;
using Foundation.AccountApi;
using Foundation.Core;
using Logger;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Boom3D
{
  /// <summary>
  /// Exposes state as change-notifying properties and commands for a WPF panel to bind to. Every
  /// setter below returns early when the new value equals the old one, so re-assigning a value
  /// raises no notification.
  /// </summary>
  public class UserViewModel : ViewModelBase
  {
    private readonly IDialogService _dialogService;
    private readonly IUserAccount _userAccount;
    private readonly ClientServices _clientServices;
    private readonly MassiveManager _massiveManager;
    private readonly IStore _store;
    /// <summary>
    /// Starts as License.IsPurchased at construction. AppPurchased records the purchase-success
    /// analytics only while this is false and then sets it true, so repeated Purchased results from
    /// the timer record the event once per instance.
    /// </summary>
    private bool _hasPurchased;
    /// <summary>
    /// Starts as License.HasJoined at construction. ShowJoinedDialogIfNewUser compares it with the
    /// current flag to detect a fresh join, then copies the current value back.
    /// </summary>
    private bool _hasJoined;
    private AccountPage accountPage;
    private AccountType accountType;
    private bool isProgressVisible;
    private string suName;
    /// <summary>
    /// Filled by SUPasswordChanged from a PasswordBox and checked in Signup, together with
    /// suCPassword below.
    /// </summary>
    private string suPassword;
    private string suCPassword;
    /// <summary>
    /// Key text bound to the unlock form; it is set to "" after a successful key registration or a
    /// verified trial.
    /// </summary>
    private string ukey;
    private string userEmail;
    /// <summary>
    /// Inline message line of the panel. GoToPage and the success paths set it to "", and the
    /// failure paths set it to localized error or info texts.
    /// </summary>
    private string serverResponse;
    private bool _isAccountPanelVisible;
    private string siPassword;
    private string accountTypeMessage;

    /// <summary>
    /// Price and License are read from the store once in the constructor. The License flags
    /// (IsPurchased, IsExpired, HasJoined, IsLoggedIn and the trial-expiry flags) decide the
    /// branches in the handlers below.
    /// </summary>
    public StorePrice Price { get; }
    public LicenseInfo License { get; }

    #region Commands

    /// <summary>
    /// RelayCommand handlers take the binding's command parameter as object. The
    /// ReactiveCommand&lt;string&gt; ones receive an e-mail string, and the plain ReactiveCommand
    /// ones ignore or forward the raw parameter.
    /// </summary>
    public ICommand LoginCommand { get; }
    public ICommand SignupCommand { get; }
    public ICommand ResendEmailCommand { get; }
    public ICommand ShowSignInCommand { get; }
    public ICommand ShowSignUpCommand { get; }
    public ICommand ShowUnlockCommand { get; }
    public ICommand StartTrialCommand { get; }
    public ICommand HideAccountPanelCommand { get; }
    public ICommand CheckAccountCommand { get; }
    public ICommand ShowForgotPasswordCommand { get; }
    public ICommand FacebookLoginCommand { get; }
    public ICommand GoogleLoginCommand { get; }
    public ICommand ForgotPasswordCommand { get; }
    public ICommand CheckTrialCommand { get; }
    public ICommand SUPasswordChangedCommand { get; }
    public ICommand SUCPasswordChangedCommand { get; }
    public ICommand SIPasswordChangedCommand { get; }
    public ICommand RegisterUnregisterToggleCommand { get; }
    public ICommand UnlockCommand { get; }

    #endregion

    /// <summary>
    /// The setter is private; callers navigate through GoToPage, which also clears the message and
    /// shows the panel.
    /// </summary>
    public AccountPage CurrentPage
    {
      get { return accountPage; }
      private set
      {
        if (accountPage == value) return;
        accountPage = value;
        RaisePropertyChanged("CurrentPage");
      }
    }

    public AccountType AccountType
    {
      get { return accountType; }
      private set
      {
        if (accountType == value) return;
        accountType = value;
        RaisePropertyChanged("AccountType");
      }
    }

    public bool IsProgressVisible
    {
      get { return isProgressVisible; }
      set
      {
        if (isProgressVisible == value) return;
        isProgressVisible = value;
        RaisePropertyChanged("IsProgressVisible");
      }
    }

    public string SUName
    {
      get { return suName; }
      set
      {
        if (string.Equals(suName, value, StringComparison.Ordinal)) return;
        suName = value;
        RaisePropertyChanged("SUName");
      }
    }

    public string SUPassword
    {
      get { return suPassword; }
      set
      {
        if (string.Equals(suPassword, value, StringComparison.Ordinal)) return;
        suPassword = value;
        RaisePropertyChanged("SUPassword");
      }
    }

    public string SUCPassword
    {
      get { return suCPassword; }
      set
      {
        if (string.Equals(suCPassword, value, StringComparison.Ordinal)) return;
        suCPassword = value;
        RaisePropertyChanged("SUCPassword");
      }
    }

    public string UKey
    {
      get { return ukey; }
      set
      {
        if (string.Equals(ukey, value, StringComparison.Ordinal)) return;
        ukey = value;
        RaisePropertyChanged("UKey");
      }
    }

    public string UserEmail
    {
      get { return userEmail; }
      set
      {
        if (string.Equals(userEmail, value, StringComparison.Ordinal)) return;
        userEmail = value;
        RaisePropertyChanged("UserEmail");
      }
    }

    public string ServerResponse
    {
      get { return serverResponse; }
      set
      {
        if (string.Equals(serverResponse, value, StringComparison.Ordinal)) return;
        serverResponse = value;
        RaisePropertyChanged("ServerResponse");
      }
    }

    /// <summary>
    /// A real change raises the notification and then calls OnAccountPanelVisibilitychanged, which
    /// may clear Settings.Default.IsFirstRun. Setting the current value again does neither.
    /// </summary>
    public bool IsAccountPanelVisible
    {
      get { return _isAccountPanelVisible; }
      private set
      {
        if (_isAccountPanelVisible != value)
        {
          _isAccountPanelVisible = value;
          RaisePropertyChanged("IsAccountPanelVisible");
          OnAccountPanelVisibilitychanged(value);
        }
      }
    }

    /// <summary>
    /// The order of steps matters. The license snapshots are taken before any login can change the
    /// flags. Commands are created before a first-run GoToPage can show the panel. The expiry check
    /// runs last so it sees the final store state.
    /// </summary>
    public UserViewModel(IStore store, IUserAccount userAccount, IDialogService dialogService, ClientServices clientServices, MassiveManager massiveManager, TimerManager timerManager)
    {
      _store = store;
      Price = _store.Price;
      License = store.License;
      _userAccount = userAccount;
      _dialogService = dialogService;
      _clientServices = clientServices;
      _massiveManager = massiveManager;

      // Snapshots taken here, before any user action, so later comparisons detect changes made
      // during this session.
      _hasPurchased = License.IsPurchased;
      _hasJoined = License.HasJoined;

      HideAccountPanelCommand = new RelayCommand(HideAccountPanel);
      ShowForgotPasswordCommand = new RelayCommand(ShowForgotPassword);
      FacebookLoginCommand = new RelayCommand(FacebookLogin);
      GoogleLoginCommand = new RelayCommand(GoogleLogin);
      SignupCommand = new RelayCommand(Signup);
      RegisterUnregisterToggleCommand = new RelayCommand(RegisterUnregisterToggle);
      UnlockCommand = new RelayCommand(Unlock);
      CheckTrialCommand = new RelayCommand(CheckTrial);
      LoginCommand = new ReactiveCommand().WithSubscribe(Login);
      SUPasswordChangedCommand = new ReactiveCommand().WithSubscribe(SUPasswordChanged);
      SUCPasswordChangedCommand = new ReactiveCommand().WithSubscribe(SUCPasswordChanged);
      SIPasswordChangedCommand = new ReactiveCommand().WithSubscribe(SIPasswordChanged);
      CheckAccountCommand = new ReactiveCommand<string>().WithSubscribe(CheckAccount);
      ForgotPasswordCommand = new ReactiveCommand<string>().WithSubscribe(ForgotPassword);
      ResendEmailCommand = new ReactiveCommand<string>().WithSubscribe(ResendEmail);
      ShowSignInCommand = new ReactiveCommand().WithSubscribe(() => ShowCheckAccount(AccountPage.CheckLogin));
      ShowSignUpCommand = new ReactiveCommand().WithSubscribe(() => ShowCheckAccount(AccountPage.CheckSignup));
      ShowUnlockCommand = new ReactiveCommand().WithSubscribe(() => ShowCheckAccount(AccountPage.CheckUnlock));
      StartTrialCommand = new ReactiveCommand().WithSubscribe(() => StartTrial());
      // The handler is attached for every build, but the timer is started only when IsMSStoreBuild
      // is false (see below).
      timerManager.TimerElapsed += WebStore_TimerElapsed;

      // On first run the launch page is opened and the panel made visible.
      if (Settings.Default.IsFirstRun)
      {
        GoToPage(AccountPage.LaunchAccount);
      }

      // Each time the MassiveAPI initializes, effects are re-evaluated for a user who opted in.
      // Any exception from the opt-in check or the toggle is caught and ignored, so it does not
      // leave this handler.
      MassiveAPI.Initializing += (s) =>
      {
        try
        {
          if (MassiveAPI.IsUserOptedIn())
            ToggleEffectsIfNotExpired();
        }
        catch (Exception) { }
      };

      if (!IsMSStoreBuild)
      {
        timerManager.Start();
      }

      // A trial that has run out without a join or a purchase starts with Boom audio off and the
      // session stopped. WebStore_TimerElapsed repeats the same check on each tick.
      if (License.IsExpired && !License.HasJoined && !License.IsPurchased)
      {
        // started but expired
        DisableUIAndEffects();
      }
    }

    /// <summary>
    /// Requests a trial with an empty e-mail and key. Only TrialResponse.Success turns effects on;
    /// any other response leaves the UI unchanged and shows no message.
    /// </summary>
    private async void StartTrial()
    {
      var response = await _store.AquireTrial("", "");

      if (response == TrialResponse.Success)
      {
        ToggleEffectsIfNotExpired();
      }
    }

    private void Reseller_TimerElapsed()
    {
    }

    /// <summary>
    /// Timer tick. The purchase state is revalidated only when UpdateUserAsync returns true and the
    /// license is purchased. Its exceptions are swallowed, so the expiry check and
    /// DisableSomeEffects below still run on every tick even when the refresh fails.
    /// </summary>
    private async void WebStore_TimerElapsed()
    {
      try
      {
        // ValidatePurchaseState is async void and is not awaited; it finishes after this tick
        // continues.
        if ((await _userAccount.UpdateUserAsync()) && License.IsPurchased)
        {
          ValidatePurchaseState();
        }
      }
      catch (Exception) { }

      if (License.IsExpired && !License.HasJoined && !License.IsPurchased)
      {
        // started but expired
        DisableUIAndEffects();
      }

      // Acts only for an expired license that has joined (see DisableSomeEffects); otherwise it
      // does nothing.
      DisableSomeEffects();
    }


    #region Bind methods

    private void DisableUIAndEffects()
    {
      IsBoomAudioOn = false;
      AudioEffectController.Instance.StopBoomSession();
    }

    /// <summary>
    /// Awaitable, unlike the other handlers. Progress stays visible for the whole call and is
    /// hidden whatever the result.
    /// </summary>
    internal async Task Logout()
    {
      IsProgressVisible = true;

      var response = await _userAccount.Logout();

      if (response.IsSuccess)
      {
        // A playlist selection index of -1 is reset to 0, the same reset UnregisterSuccess
        // performs.
        if (Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex == -1)
          Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = 0;

        if (License.IsExpired && License.HasJoined)
        {
          DisableSomeEffects();
        }

        // The account type is copied from the analytics custom properties set at login, so the
        // logout event carries the same type as the login.
        Analytics.Instance.RecordEvent(Analytics.UserAction_Logout, new Dictionary<string, object>
        {
          {Analytics.Property.AccountType, Analytics.Instance.UserDetails.Custom[Analytics.Property.AccountType]}
        });
      }

      // An empty property name makes WPF bindings re-read every property, which refreshes all
      // license-dependent bindings after logout, even when the logout failed.
      RaisePropertyChanged("");

      IsProgressVisible = false;
    }

    private void CheckTrial(object obj)
    {
      CheckTrial();
    }

    /// <summary>
    /// Secondary maps to SignUp, Primary to Buy, and every other result (Alternate, Close) to Skip,
    /// all with the current DaysUsed. In the logged-in branch of CheckTrial the secondary button
    /// reads the Lite text but is still recorded as SignUp.
    /// </summary>
    private void RecordExpiryPopupResult(DialogBoxResult dialogBoxResult)
    {
      var analyticsResult = new Dictionary<string, object>
      {
        {
          Analytics.Property.Action,
          dialogBoxResult == DialogBoxResult.SecondaryButton
            ? Analytics.UserAction_SignUp
            : (dialogBoxResult == DialogBoxResult.PrimaryButton ? Analytics.UserAction_Buy : Analytics.UserAction_Skip)
        },
        {Analytics.Property.Days, License.DaysUsed}
      };

      Analytics.Instance.RecordEvent(Analytics.Event.TrialExpiryPopup, analyticsResult);
    }

    /// <summary>
    /// Decision tree. A purchased license shows nothing. A license not logged in shows a dialog
    /// only when the default trial has expired. A logged-in license shows one only when the
    /// extended trial has expired. For example, not purchased, not logged in, default trial expired
    /// and IsMassiveEnabled true gives the three-button Buy, Sign up or Lite dialog.
    /// </summary>
    private void CheckTrial()
    {
      if (!License.IsPurchased)
      {
        if (!License.IsLoggedIn)
        {
          if (License.IsDefaultTrialExpired)
          {
            if (IsMassiveEnabled)
            {
              // Primary buys, Secondary opens the sign-up check page and Alternate offers the Lite
              // option. RecordExpiryPopupResult records the result whichever button closed the
              // dialog.
              var response = _dialogService.ShowDialog(
                Loc.LocStrings.ExtendTrialText,
                DialogBoxButtons.PrimarySecondaryAlternate,
                Loc.LocStrings.YourTrialHasExpiredText,
                "", Loc.LocStrings.BuyText, Loc.LocStrings.SignupText, Loc.LocStrings.GetBoom3DLiteText);

              if (response == DialogBoxResult.PrimaryButton)
              {
                Purchase();
              }
              else if (response == DialogBoxResult.SecondaryButton)
              {
                GoToPage(AccountPage.CheckSignup);
              }
              else if (response == DialogBoxResult.AlternateButton)
              {
                ShowMassiveDialog();
              }

              RecordExpiryPopupResult(response);
            }
            else
            {
              // Same dialog without the Lite option; the third label is only the close text.
              var response = _dialogService.ShowDialog(
                Loc.LocStrings.ExtendTrialText,
                DialogBoxButtons.PrimarySecondary,
                Loc.LocStrings.YourTrialHasExpiredText,
                "", Loc.LocStrings.BuyText, Loc.LocStrings.SignupText, "Close");

              if (response == DialogBoxResult.PrimaryButton)
              {
                Purchase();
              }
              else if (response == DialogBoxResult.SecondaryButton)
              {
                GoToPage(AccountPage.CheckSignup);
              }

              RecordExpiryPopupResult(response);
            }
          }
        }
        else
        {
          if (License.IsExtendedTrialExpired)
          {
            DialogBoxResult response;
            // With Massive enabled, Secondary offers Lite; without it only the Buy button is
            // requested. Both outcomes are recorded below.
            if (IsMassiveEnabled)
              response = _dialogService.ShowDialog(Loc.LocStrings.TrialExpiredText,
                DialogBoxButtons.PrimarySecondary, Loc.LocStrings.BuyText, "", Loc.LocStrings.BuyText,
                Loc.LocStrings.GetBoom3DLiteText, "Close");
            else
              response = _dialogService.ShowDialog(Loc.LocStrings.TrialExpiredText,
                DialogBoxButtons.Primary, Loc.LocStrings.BuyText, "", Loc.LocStrings.BuyText, "Cancel", "Close");

            if (response == DialogBoxResult.PrimaryButton)
            {
              Purchase();
            }
            else if (response == DialogBoxResult.SecondaryButton)
            {
              ShowMassiveDialog();
            }

            RecordExpiryPopupResult(response);
          }
        }
      }
    }

    /// <summary>
    /// Public so that other code can offer the Lite option directly. Primary (FAQ) opens the FAQ
    /// page in the default browser, Secondary (Accept) starts the installer download, and Alternate
    /// (Decline) or a close does nothing.
    /// </summary>
    public void ShowMassiveDialog()
    {
      var dialogResult = _dialogService.ShowDialogWithIcon(Loc.LocStrings.MassiveSDKDescriptionMessage,
        DialogBoxButtons.PrimarySecondaryAlternate, Loc.LocStrings.Boom3DLiteText, "",
        Loc.LocStrings.FAQText,
        Loc.LocStrings.AcceptText, Loc.LocStrings.DeclineText,
        "/Boom3D;component/MassiveSDK/Assets/MassiveLogo.png", 40, 100);

      if (dialogResult == DialogBoxResult.SecondaryButton)
      {
        // The returned task is not awaited; the download continues after the dialog handler
        // returns.
        _massiveManager.DownloadMassiveInstallerAsync(false);
      }
      else if (dialogResult == DialogBoxResult.PrimaryButton)
      {
        Helpers.LibraryHelper.StartDefaultBrowser(Constants.MassiveFAQUrl);
      }
    }


    /// <summary>
    /// Progress shows only for ActionType.Manual, so automatic calls, which are the default, run
    /// silently. Statuses not listed in the switch change nothing, and progress is hidden at the
    /// end in every case.
    /// </summary>
    internal async void UnlockWithKey(string email, string key,
      ActionType actionType = ActionType.Automatic)
    {
      IsProgressVisible = actionType == ActionType.Manual;

      var unlockStatus = await _userAccount.RegisterKey(email, key);

      switch (unlockStatus)
      {
        case RegisterKeyStatus.Success:
          // Purchase validation is started, not awaited, before the panel closes. IsLicenseBuild
          // is raised so its bindings refresh after registration.
          ValidatePurchaseState();
          RaisePropertyChanged("IsLicenseBuild");
          Settings.Default.IsFirstRun = false;
          Analytics.Instance.Email = email;
          Analytics.Instance.AddCustomProperty(Analytics.Property.AccountType, Analytics.AccountType_Email);
          Analytics.Instance.RecordEvent(Analytics.Event.Login, new Dictionary<string, object>
          {
            {Analytics.Property.AccountType, Analytics.AccountType_Email},
            {Analytics.Property.Days, License.DaysUsed}
          });
          // The key field is cleared and the panel hidden only on success; failure paths keep the
          // entered key for another try.
          UKey = "";
          IsAccountPanelVisible = false;
          break;
        case RegisterKeyStatus.NoAccount: // Invalid email sent
          _dialogService.ShowDialog(Loc.LocStrings.InvalidEmailMsg,
            DialogBoxButtons.Primary, Loc.LocStrings.InvalidEmailTitle, "", "Ok", "Cancel", "Close");
          break;
        case RegisterKeyStatus.ServerError:
          _dialogService.ShowDialog(Loc.LocStrings.RegErrorText,
            DialogBoxButtons.Primary, Loc.LocStrings.RegErrorTitle, "", "Ok", "Cancel", "Close");
          break;
        case RegisterKeyStatus.Overdraft:
          if (_dialogService.ShowDialog(Loc.LocStrings.OverdraftRegText,
                DialogBoxButtons.PrimarySecondary, Loc.LocStrings.OverdraftRegTitle, "", "Ok",
                Loc.LocStrings.ContactSupportText, "Close") == DialogBoxResult.SecondaryButton)
          {
            Help();
          }
          break;
        case RegisterKeyStatus.Blocked:
          // Blocked and refunded keys first run UnregisterSuccess, which stops the audio session
          // and shows the License page, before the dialog appears.
          UnregisterSuccess();
          if (_dialogService.ShowDialog(Loc.LocStrings.KeyBockedMsg,
                DialogBoxButtons.PrimarySecondary, Loc.LocStrings.KeyBlockedTitle, "", "Ok",
                Loc.LocStrings.ContactSupportText, "Close") == DialogBoxResult.SecondaryButton)
          {
            Help();
          }
          break;
        case RegisterKeyStatus.Refunded:
          UnregisterSuccess();
          _dialogService.ShowDialog(Loc.LocStrings.RefundText,
            DialogBoxButtons.Primary, Loc.LocStrings.OopsText, "", "Ok",
            "Cancel", "Close");
          break;
        case RegisterKeyStatus.BadRequest:
        case RegisterKeyStatus.NullResponse:
          // These two statuses are shown inline through ServerResponse instead of in a dialog.
          ServerResponse = Loc.LocStrings.NullResponseErrorMessage;
          break;
      }

      IsProgressVisible = false;
    }

    /// <summary>
    /// Does nothing without internet; IsInternetAvailable has already let the helper react.
    /// </summary>
    private void Unlock(object obj)
    {
      if (!IsInternetAvailable())
        return;

      // Builds with IsTelranixBuild set send the same e-mail and key through the trial path instead
      // of key registration.
      if (!IsTelranixBuild)
      {
        UnlockWithKey(UserEmail, UKey, ActionType.Manual);
      }
      else
      {
        UnlockTrial(UserEmail, UKey);
      }
    }
    

    /// <summary>
    /// The callback passed to AquireTrial handles TrialResponse.EmailVerified; this method handles
    /// the direct response. Progress is hidden after the switch in every case.
    /// </summary>
    private async void UnlockTrial(string email, string key)
    {
      IsProgressVisible = true;

      var response = await _store.AquireTrial(email, key, UnlockTrialCallback);

      switch (response)
      {
        case TrialResponse.InvalidKey:
        {
          // Primary is Quit; the Try Again button only closes the dialog so the form can be
          // edited.
          if (_dialogService.ShowDialog(Loc.LocStrings.License_Invalid_Msg,
                DialogBoxButtons.PrimarySecondary,
                Loc.LocStrings.License_Invalid_Title, "", Loc.LocStrings.QuitText,
                Loc.LocStrings.Try_Again_Text, "Close") == DialogBoxResult.PrimaryButton)
          {
            Quit();
          }

          break;
        }
        case TrialResponse.Overdraft:
        {
          var result = _dialogService.ShowDialog(Loc.LocStrings.License_Overdraft_Msg,
            DialogBoxButtons.PrimarySecondaryAlternate, Loc.LocStrings.License_Overdraft_Title, "",
            Loc.LocStrings.QuitText, Loc.LocStrings.BuyText, Loc.LocStrings.ContactSupportText);
          // Primary quits and Alternate runs SupportCommand; any other result only closes the
          // dialog.
          if (result == DialogBoxResult.PrimaryButton)
            Quit();
          else if (result == DialogBoxResult.AlternateButton)
            SupportCommand.Execute(null);
          break;
        }
        case TrialResponse.EmailMismatch:
        {
          if (_dialogService.ShowDialog(Loc.LocStrings.EmailMismatchMsg,
                DialogBoxButtons.PrimarySecondary,
                Loc.LocStrings.EmailMismatchTitle, "", Loc.LocStrings.QuitText,
                Loc.LocStrings.Try_Again_Text, "Close") == DialogBoxResult.PrimaryButton)
          {
            Quit();
          }

          break;
        }
        case TrialResponse.NoDeviceRegistered:
          ServerResponse = Loc.LocStrings.No_Device_Registered;
          break;
        case TrialResponse.EmailUnverified:
        {
          var result = _dialogService.ShowDialog(Loc.LocStrings.License_Email_Verification_Sent_Text,
            DialogBoxButtons.Primary, Loc.LocStrings.License_Email_Verification_Sent_Title, "", Loc.LocStrings.ResendEmailBtnText,
            "Cancel",
            "Close");
          // Resending repeats the same trial request with the same callback; its direct response
          // is not inspected here.
          if (result == DialogBoxResult.PrimaryButton)
          {
            await _store.AquireTrial(email, key, UnlockTrialCallback);
          }

          break;
        }
        case TrialResponse.Expired:
        {
          var result = _dialogService.ShowDialog(Loc.LocStrings.License_Expired_Msg,
            DialogBoxButtons.Primary, Loc.LocStrings.License_Expired_Title, "", Loc.LocStrings.QuitText,
            Loc.LocStrings.Upgrade_Text,
            "Close");
          if (result == DialogBoxResult.PrimaryButton)
            Quit();
          else if (result == DialogBoxResult.AlternateButton)
            SupportCommand.Execute(null);
          break;
        }
        // All of these responses, including EmailVerified when it comes back as a direct response,
        // show the generic error text inline.
        case TrialResponse.UnknownError:
        case TrialResponse.ServerError:
        case TrialResponse.ErrorWhileParsingResponse:
        case TrialResponse.ResponseException:
        case TrialResponse.ErrorReadingContent:
        case TrialResponse.Null:
        case TrialResponse.EmailVerified:
          ServerResponse = Loc.LocStrings.NullResponseErrorMessage;
          break;
        // Success needs no action here; a verified activation is completed in UnlockTrialCallback.
        case TrialResponse.Success:
          break;
      }

      IsProgressVisible = false;
    }

    /// <summary>
    /// Acts only on EmailVerified: effects are re-evaluated, the key is cleared and the panel
    /// hidden. Dispatcher.Invoke runs the confirmation dialog on the application's UI thread. Every
    /// other response is ignored.
    /// </summary>
    private void UnlockTrialCallback(TrialResponse response)
    {
      if (response == TrialResponse.EmailVerified)
      {
        ToggleEffectsIfNotExpired();
        UKey = "";
        IsAccountPanelVisible = false;
        Application.Current.Dispatcher.Invoke(
          () => _dialogService.ShowDialog(Loc.LocStrings.License_Activated_Msg,
            DialogBoxButtons.Primary, Loc.LocStrings.License_Activated_Title, "", "Ok",
            "Cancel", "Close"));
      }
    }

    /// <summary>
    /// Returns false after calling the helper's InternetUnavailable, so every caller can simply
    /// return early without its own notice.
    /// </summary>
    private static bool IsInternetAvailable()
    {
      if (!Helpers.LibraryHelper.IsInternetAvailable())
      {
        Helpers.LibraryHelper.InternetUnavailable();
        return false;
      }

      return true;
    }

    /// <summary>
    /// Despite its name, this only unregisters. After confirmation it logs out, and only a
    /// successful logout runs UnregisterSuccess; a failed one just hides progress.
    /// </summary>
    private async void RegisterUnregisterToggle(object obj)
    {
      if (!IsInternetAvailable())
        return;

      if (_dialogService.ShowDialog(Loc.LocStrings.UnregisterMsgText,
            DialogBoxButtons.PrimarySecondary, Loc.LocStrings.UnregisterMsgTitle, "",
            Loc.LocStrings.UnregisterText, "Cancel", "Close") == DialogBoxResult.PrimaryButton)
      {
        IsProgressVisible = true;
        var response = await _userAccount.Logout();

        if (response.IsSuccess)
        {
          UnregisterSuccess();
        }

        IsProgressVisible = false;
      }
    }

    /// <summary>
    /// Shared by unregister, blocked and refunded paths. It shows the License page (which makes the
    /// panel visible), stops the audio session, resets a -1 playlist index to 0 and marks player
    /// and media as not playing.
    /// </summary>
    private void UnregisterSuccess()
    {
      GoToPage(AccountPage.License);
      AudioEffectController.Instance.StopBoomSession();


      if (Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex == -1)
        Settings.Default.Playlist.DefaultPlaylistOptionsSelectedIndex = 0;

      Settings.Default.Player.IsPlayerPlaying = false;
      Settings.Default.Player.IsMediaPlaying = false;

      // The analytics e-mail is set from whatever UserEmail currently holds.
      Analytics.Instance.Email = UserEmail;
    }

    /// <summary>
    /// No internet check or progress indicator. The message is cleared on success and left as is on
    /// failure, and the resend event is recorded either way.
    /// </summary>
    private async void ResendEmail(string email)
    {
      var result = await _userAccount.ResendVerificationEmail(email); ;
      if (result.IsSuccess) {
        ServerResponse = "";
      }
      Analytics.Instance.RecordEvent(Analytics.Event.ConfirmationScreen, new Dictionary<string, object>
      {
        {Analytics.Property.Action, Analytics.UserAction_ResendEmail},
        {Analytics.Property.Days, License.DaysUsed}
      });
    }

    /// <summary>
    /// The analytics event is recorded before validation, so attempts rejected locally are counted
    /// too.
    /// </summary>
    private async void Signup(object obj)
    {
      if (!IsInternetAvailable())
        return;

      Analytics.Instance.RecordEvent(Analytics.Event.SignupScreen, new Dictionary<string, object>
      {
        {Analytics.Property.Action, Analytics.UserAction_SignUp},
        {Analytics.Property.Days, License.DaysUsed}
      });

      // Compares against "" only. A field never typed into is still null, passes this check and
      // reaches ValidatePassword.
      if (SUPassword == "" || SUCPassword == "")
      {
        ServerResponse = Loc.LocStrings.PasswordNotEnteredText;
        return;
      }

      // Only the confirmation is validated. The equality check below then means that any accepted
      // SUPassword satisfies the same rule.
      if (!Helpers.LibraryHelper.ValidatePassword(SUCPassword))
      {
        ServerResponse = Loc.LocStrings.PasswordLengthText;
        return;
      }

      if (SUPassword != SUCPassword)
      {
        ServerResponse = Loc.LocStrings.PasswordMismatchText;
        return;
      }

      ServerResponse = "";
      IsProgressVisible = true;

      var response = await _userAccount.SignUp(UserEmail, SUPassword, SUName);

      // Success moves to the confirm-email page, which also clears the message through GoToPage;
      // failure shows the generic error.
      if (response.IsSuccess)
      {
        GoToPage(AccountPage.ConfirmEmail);
      }
      else
      {
        ServerResponse = Loc.LocStrings.NullResponseErrorMessage;
      }

      IsProgressVisible = false;
    }

    /// <summary>
    /// The empty-password check runs before the internet check, so a missing password is reported
    /// without probing the network.
    /// </summary>
    private async void Login()
    {
      if (string.IsNullOrEmpty(SIPassword))
      {
        ServerResponse = Loc.LocStrings.PasswordNotEnteredText;
        return;
      }

      if (!IsInternetAvailable())
        return;

      IsProgressVisible = true;

      var response = await _userAccount.Login(UserEmail, SIPassword);

      if (response.IsSuccess)
      {
        // Purchase validation is started without awaiting. The effects toggle and the joined check
        // then use the License flags as they are at this moment.
        ValidatePurchaseState();
        Analytics.Instance.Email = UserEmail;
        Analytics.Instance.AddCustomProperty(Analytics.Property.AccountType, Analytics.AccountType_Email);
        Analytics.Instance.RecordEvent(Analytics.Event.Login, new Dictionary<string, object>
        {
          {Analytics.Property.AccountType, Analytics.AccountType_Email},
          {Analytics.Property.Days, License.DaysUsed}
        });
        ServerResponse = "";
        IsAccountPanelVisible = false;
        ToggleEffectsIfNotExpired();
        ShowJoinedDialogIfNewUser();
      }
      else
      {
        // Error code 1004 maps to the incorrect-password text and any other code to the generic
        // error. response.Error is read only on this failure path.
        ServerResponse = response.Error.Code == 1004
              ? Loc.LocStrings.Incorrect_Password_Entered
              : Loc.LocStrings.NullResponseErrorMessage;
      }

      IsProgressVisible = false;
    }

    private void ShowForgotPassword(object obj)
    {
      GoToPage(AccountPage.ForgotPassword);
    }

    /// <summary>
    /// All navigation goes through here: clear the message, set the page, show the panel.
    /// CurrentPage is raised again because the setter skips notification when the page is
    /// unchanged, and this raise refreshes the view anyway.
    /// </summary>
    public void GoToPage(AccountPage page)
    {
      ServerResponse = "";
      CurrentPage = page;
      IsAccountPanelVisible = true;
      RaisePropertyChanged("CurrentPage");
    }

    /// <summary>
    /// An empty or null e-mail does nothing beyond flashing the progress flag. Otherwise the e-mail
    /// is stored and the status picks the next page. AccountTypeMessage is set before GoToPage
    /// because GoToPage clears only ServerResponse, and AccountType is set after it.
    /// </summary>
    private async void CheckAccount(string email)
    {
      if (!IsInternetAvailable())
        return;

      IsProgressVisible = true;

      if (!string.IsNullOrEmpty(email))
      {
        UserEmail = email;
        var status = await _userAccount.CheckAccount(email);

        switch (status)
        {
          case EmailStatus.NullResponse:
          case EmailStatus.BadRequest:
            ServerResponse = Loc.LocStrings.NullResponseErrorMessage;
            break;
          case EmailStatus.NoAccount:
            // CurrentPage is read before GoToPage replaces it, so the text depends on which check
            // page the user came from.
            AccountTypeMessage = CurrentPage == AccountPage.CheckSignup
              ? Loc.LocStrings.AccountDoesNotExistMessage
              : Loc.LocStrings.BoomNotRegisteredMessage;
            GoToPage(AccountPage.SignUp);
            AccountType = Boom3D.AccountType.Default;
            break;
          case EmailStatus.PasswordMissing:
            AccountTypeMessage = Loc.LocStrings.AccountExistWithoutPasswordMessage;
            GoToPage(AccountPage.SignUp);
            AccountType = Boom3D.AccountType.Default;
            break;
          case EmailStatus.HasGmailAccount:
            GoToPage(AccountPage.Social);
            AccountType = Boom3D.AccountType.Google;
            break;
          case EmailStatus.HasFacebookAccount:
            GoToPage(AccountPage.Social);
            AccountType = Boom3D.AccountType.Facebook;
            break;
          case EmailStatus.AppPurchasedNotSignedIn:
            // Remaining days are 31 on first run and 30 otherwise, minus DaysUsed. For example,
            // DaysUsed 12 on a later run gives 30 - 12 = 18, and first run with DaysUsed 0 gives
            // 31.
            var remaining = (Settings.Default.IsFirstRun ? 31 : 30) - License.DaysUsed;
            AccountTypeMessage = $"{Loc.LocStrings.BoomMacPurchasedMessage} {remaining} {Loc.LocStrings.DaysText}";
            GoToPage(AccountPage.Login);
            AccountType = Boom3D.AccountType.Default;
            break;
          case EmailStatus.AppPurchasedAndSignedIn:
            AccountTypeMessage = Loc.LocStrings.BoomAlreadyPurchasedMessage;
            GoToPage(AccountPage.Login);
            AccountType = Boom3D.AccountType.Default;
            break;
          case EmailStatus.Found:
            // Only the unlock check shows the remaining-days text, computed as in the purchased
            // case above; sign-in and sign-up checks get the already-exists text.
            if (CurrentPage == AccountPage.CheckUnlock)
            {
              var daysRemaining = (Settings.Default.IsFirstRun ? 31 : 30) - License.DaysUsed;
              AccountTypeMessage = $"{Loc.LocStrings.BoomNotPurchasedMessage} {daysRemaining} {Loc.LocStrings.DaysText}";
            }
            else
            {
              AccountTypeMessage = Loc.LocStrings.AccountAlreadyExistMessage;
            }
            GoToPage(AccountPage.Login);
            AccountType = Boom3D.AccountType.Default;
            break;
        }
      }

      IsProgressVisible = false;
    }

    /// <summary>
    /// Hiding the panel also clears the first-run flag, so the launch page is not opened again by
    /// the constructor.
    /// </summary>
    private void HideAccountPanel(object obj)
    {
      IsAccountPanelVisible = false;
      Settings.Default.IsFirstRun = false;
    }

    private void ShowCheckAccount(AccountPage page)
    {
      GoToPage(page);
    }

    /// <summary>
    /// Applies only to an expired license that has joined. It turns off 3D surround, ambience,
    /// night mode and pitch in the settings, and leaves Boom audio and other effects as they are.
    /// </summary>
    internal void DisableSomeEffects()
    {
      if (License.IsExpired && License.HasJoined)
      {
        Settings.Default.Effects.Is3DSurroundOn = false;
        Settings.Default.Effects.IsAmbienceOn = false;
        Settings.Default.Effects.IsNightModeOn = false;
        Settings.Default.Effects.IsPitchOn = false;
      }
    }

    private void SIPasswordChanged(object args)
    {
      // The password is read from the event's source PasswordBox, because WPF's
      // PasswordBox.Password is not a dependency property and cannot be bound. The same pattern is
      // used for the SU fields below.
      var pwdBox = (args as RoutedEventArgs).Source as PasswordBox;
      SIPassword = pwdBox.Password;
    }

    public string SIPassword
    {
      get { return siPassword; }
      set
      {
        if (string.Equals(siPassword, value, StringComparison.Ordinal)) return;
        siPassword = value;
        RaisePropertyChanged("SIPassword");
      }
    }

    /// <summary>
    /// Either outcome sets an inline message. Progress is hidden before the analytics event, which
    /// is recorded under the Login event with the send-forgot-password action whatever the result.
    /// </summary>
    private async void ForgotPassword(string email)
    {
      if (!IsInternetAvailable())
        return;

      IsProgressVisible = true;

      var response = await _userAccount.ForgotPassword(email);

      if (response.IsSuccess)
      {
        ServerResponse = Loc.LocStrings.Forgot_Password_Instructions_Sent;
      }
      else
      {
        ServerResponse = Loc.LocStrings.NullResponseErrorMessage;
      }

      IsProgressVisible = false;

      Analytics.Instance.RecordEvent(Analytics.Event.Login, new Dictionary<string, object>
      {
        {Analytics.Property.Action, Analytics.UserAction_SendForgotPassword}
      });
    }

    /// <summary>
    /// Authorization is awaited before progress is shown. The Days property here is whole days
    /// since AquisitionDateTime, not DaysUsed; for example, 3 days 5 hours gives 3, because
    /// TimeSpan.Days drops the remainder. A failed login leaves ServerResponse unchanged.
    /// </summary>
    private async void GoogleLogin(object obj)
    {
      var credential = await GoogleServices.AuthorizeAsync();
      IsProgressVisible = true;
      var resp = await _userAccount.GoogleLogin(credential);

      if (resp.IsSuccess)
      {
        ValidatePurchaseState();
        Analytics.Instance.Email = _userAccount.User.EmailId;
        Analytics.Instance.AddCustomProperty(Analytics.Property.AccountType, Analytics.AccountType_Google);
        Analytics.Instance.RecordEvent(Analytics.Event.Login, new Dictionary<string, object>
        {
          {Analytics.Property.AccountType, Analytics.AccountType_Google},
          {Analytics.Property.Days, (DateTime.Now - License.AquisitionDateTime).Days}
        });
        IsAccountPanelVisible = false;
        ToggleEffectsIfNotExpired();
        ShowJoinedDialogIfNewUser();
      }

      IsProgressVisible = false;
    }

    /// <summary>
    /// Same success sequence as Google sign-in, but progress is shown from the start of the call.
    /// </summary>
    private async void FacebookLogin(object obj)
    {
      IsProgressVisible = true;
      var resp = await _userAccount.FacebookLogin();

      if (resp.IsSuccess)
      {
        ValidatePurchaseState();
        Analytics.Instance.Email = _userAccount.User.EmailId;
        Analytics.Instance.AddCustomProperty(Analytics.Property.AccountType, Analytics.AccountType_Facebook);
        Analytics.Instance.RecordEvent(Analytics.Event.Login, new Dictionary<string, object>
        {
          {Analytics.Property.AccountType, Analytics.AccountType_Facebook},
          {Analytics.Property.Days, (DateTime.Now - License.AquisitionDateTime).Days}
        });
        IsAccountPanelVisible = false;
        ToggleEffectsIfNotExpired();
        ShowJoinedDialogIfNewUser();
      }

      IsProgressVisible = false;
    }

    /// <summary>
    /// The dialog appears only when the user was not joined at the previous check, is joined now
    /// and has not purchased. As a worked example, DefaultTrialDays 7, ExtendTrialDays 23 and
    /// DaysUsed 10 pass 7 + 23 - 10 = 20 to the message.
    /// </summary>
    private void ShowJoinedDialogIfNewUser()
    {
      if (!_hasJoined && License.HasJoined && !License.IsPurchased)
      {
        _dialogService.ShowDialog(string.Format(Loc.LocStrings.JoinedMessageText, License.DefaultTrialDays + License.ExtendTrialDays - License.DaysUsed),
          DialogBoxButtons.Primary, "BOOOOOOM!", string.Empty, "Ok", "Cancel", "Close");
      }
      // The stored value is brought up to date on every call, so the dialog cannot repeat for the
      // same join.
      _hasJoined = License.HasJoined;
    }

    /// <summary>
    /// A license that is not expired gets Boom audio on with every effect and the equalizer
    /// initialized; an expired one gets audio off with the session stopped. IsBoomAudioOn is raised
    /// explicitly in both cases.
    /// </summary>
    private void ToggleEffectsIfNotExpired()
    {
      if (!License.IsExpired)
      {
        IsBoomAudioOn = true;
        AudioEffectController.Instance.InitEffectAndEqualizer(Effect.All);
      }
      else
      {
        IsBoomAudioOn = false;
        AudioEffectController.Instance.StopBoomSession();
      }
      RaisePropertyChanged("IsBoomAudioOn");
    }

    #endregion

    /// <summary>
    /// async void: callers start it and continue without waiting. Purchased, Refund and Overdraft
    /// are handled; any other state leaves everything unchanged.
    /// </summary>
    public async void ValidatePurchaseState()
    {
      PurchaseState state = await _store.GetPurchaseStateAsync();

      switch (state)
      {
        case PurchaseState.Purchased:
          AppPurchased();
          break;
        case PurchaseState.Refund:
          _dialogService.ShowDialog(Loc.LocStrings.RefundText,
            DialogBoxButtons.Primary, Loc.LocStrings.OopsText, "", "Ok",
            "Cancel", "Close");
          break;
        case PurchaseState.Overdraft:
          // Only a SecondaryButton result opens help.
          if (_dialogService.ShowDialog(Loc.LocStrings.OverdraftText,
                DialogBoxButtons.Primary, Loc.LocStrings.OopsText, "", "Ok",
                Loc.LocStrings.ContactSupportText, "Close") == DialogBoxResult.SecondaryButton)
          {
            Help();
          }
          break;
      }
    }

    /// <summary>
    /// Runs on every Purchased result. The opt-out runs each time the setting says opted in, while
    /// the analytics block below runs once per instance.
    /// </summary>
    private void AppPurchased()
    {
      // opt-out from Massive SDK if user has opted in
      if (Settings.Default.HasOptedInForMassive)
      {
        MassiveAPI.OptOutUser();
      }

      if (!_hasPurchased)
      {
        // Any exception while reading ActivePurchase or recording the event is swallowed, so the
        // purchase is still marked below.
        try
        {
          var purchaseDate = Helpers.LibraryHelper.FromUnixTime(_userAccount.User.ActivePurchase.PurchaseDate);

          // TrialState is Expired for an expired license, DefaultTrial while the default trial is
          // still running, and ExtendedTrial otherwise.
          Analytics.Instance.RecordEvent(Analytics.Event.PurchaseSuccessful,
            new Dictionary<string, object>
            {
              {Analytics.Property.ProductId, _userAccount.User.ActivePurchase.AppProductId},
              {Analytics.Property.Quantity, _userAccount.User.ActivePurchase.Quantity},
              {Analytics.Property.Date, purchaseDate.ToShortDateString()},
              {Analytics.Property.Days, (DateTime.Now - License.AquisitionDateTime).Days},
              {
                Analytics.Property.TrialState, License.IsExpired
                  ? Analytics.Expired
                  : (!License.IsDefaultTrialExpired ? Analytics.DefaultTrial : Analytics.ExtendedTrial)
              }
            });
        }
        catch (Exception)
        {
        }

        Analytics.Instance.AddCustomProperty(Analytics.Property.PurchaseCompleted, "True");
        _hasPurchased = true;
      }
    }

    /// <summary>
    /// Set only by CheckAccount. GoToPage does not clear it, so the text stays until the next
    /// account check.
    /// </summary>
    public string AccountTypeMessage
    {
      get { return accountTypeMessage; }
      private set
      {
        if (string.Equals(accountTypeMessage, value, StringComparison.Ordinal)) return;
        accountTypeMessage = value;
        RaisePropertyChanged("AccountTypeMessage");
      }
    }

    /// <summary>
    /// Showing the panel clears the first-run flag only when IsLicenseBuild is true. Hiding the
    /// panel clears it in every build.
    /// </summary>
    private void OnAccountPanelVisibilitychanged(bool value)
    {
      if (value && !IsLicenseBuild)
        return;

      Settings.Default.IsFirstRun = false;
    }

    private void SUPasswordChanged(object args)
    {
      // Assumes the event came from a PasswordBox, as SIPasswordChanged does.
      var pwdBox = (args as RoutedEventArgs).Source as PasswordBox;
      SUPassword = pwdBox.Password;
    }

    private void SUCPasswordChanged(object args)
    {
      var pwdBox = (args as RoutedEventArgs).Source as PasswordBox;
      SUCPassword = pwdBox.Password;
    }
  }
}
