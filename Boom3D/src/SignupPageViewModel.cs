/*
 * Backs a signup form: the two password fields reach the view model through command parameters,
 * and Signup checks them before asking the user account service to create the account. Each failed
 * check or failed request puts a localized message in ServerResponse for the view and returns
 * false.
 */
using Boom3D.Helpers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Common;
using Foundation.Core;
using JalnoZa.Logger;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Boom3D;

public partial class SignupPageViewModel : ObservableObject
{
    private readonly IStore store;
    private readonly IUserAccount userAccount;
    private readonly IAnalytics analytics;

    public Action<string>? SignupSuccess;
    [ObservableProperty] private string serverResponse;
    [ObservableProperty] private string confirmPassword;
    [ObservableProperty] private string password;
    [ObservableProperty] private string email;

    [ObservableProperty] private string name;

    public SignupPageViewModel(IStore store, IUserAccount userAccount, IAnalytics analytics)
    {
        this.store = store;
        this.userAccount = userAccount;
        this.analytics = analytics;
    }

    [RelayCommand]
    private void TandC()
    {
        // Opens the default browser on the policy page, passing the system language code as the
        // lang query value.
        LibraryHelper.StartDefaultBrowser("https://www.jalnoza.com/boom3d/windows/privacypolicy.php?lang=" + App.SystemLanguageCode);
    }

    [RelayCommand]
    private void PasswordChanged(string password)
    {
        Password = password;
    }

    [RelayCommand]
    private void ConfirmPasswordChanged(string password)
    {
        ConfirmPassword = password;
    }

    [RelayCommand]
    public async Task<bool> Signup()
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();
        // The signup event is recorded before validation, so attempts that fail the checks below
        // are counted too.
        properties.Add(LogConstant.Property.Action, LogConstant.UserAction_SignUp);
        properties.Add(LogConstant.Property.Days, store.License.DaysUsed);
        analytics.RecordEvent(LogConstant.Event.SignupScreen, properties);
        if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword))
        {
            ServerResponse = Loc.LocStrings.PasswordNotEnteredText;
            return false;
        }

        // Only ConfirmPassword goes through ValidatePassword; since the mismatch test comes after,
        // a confirm entry that fails this check reports the length message even when the two
        // fields differ.
        if (!LibraryHelper.ValidatePassword(ConfirmPassword))
        {
            ServerResponse = Loc.LocStrings.PasswordLengthText;
            return false;
        }
        if (Password != ConfirmPassword)
        {
            ServerResponse = Loc.LocStrings.PasswordMismatchText;
            return false;
        }
        // Clears any earlier message before the awaited request, so a stale error is not shown
        // while it runs.
        ServerResponse = "";
        Result result = await userAccount.SignUp(Email, Password, Name);
        if (!result.IsSuccess)
        {
            ServerResponse = Loc.LocStrings.NullResponseErrorMessage;
        }
        return result.IsSuccess;
    }
}
