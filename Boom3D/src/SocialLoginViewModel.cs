/*
 * Runs Facebook or Google sign-in through the user account service and reports the outcome. On
 * success each command records a Login analytics event with the account type and the days since
 * the license was acquired; either way it then raises ResponseReceived with the success flag, so
 * listeners hear about failures as well.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Facebook;
using Foundation.Common;
using Foundation.Core;
using JalnoZa.Logger;

namespace Boom3D;

public partial class SocialLoginViewModel : ObservableObject
{
    private readonly IUserAccount userAccount;
    private readonly IStore store;
    private readonly IAnalytics analytics;

    public event Action<bool> ResponseReceived;

    [ObservableProperty] private AccountType accountType;

    public SocialLoginViewModel(IUserAccount userAccount, IStore store, IAnalytics analytics)
    {
        this.userAccount = userAccount;
        this.store = store;
        this.analytics = analytics;
    }

    [RelayCommand]
    private async Task FacebookLogin()
    {
        Result result = await userAccount.FacebookLogin();
        if (result.IsSuccess)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add(LogConstant.Property.AccountType, LogConstant.AccountType_Facebook);
            // TimeSpan.Days drops the partial day, so an acquisition 3 days 20 hours ago records
            // 3.
            properties.Add(LogConstant.Property.Days, (DateTime.Now - store.License.AquisitionDateTime).Days);
            analytics.RecordEvent(LogConstant.Event.Login, properties);
        }
        // The null check lets the command run with no subscriber attached.
        ResponseReceived?.Invoke(result.IsSuccess);
    }

    [RelayCommand]
    private async Task GoogleLogin()
    {
        // If authorization throws, the exception leaves the command before ResponseReceived is
        // raised.
        var token = await GoogleServices.AuthorizeAsync();
        var result = await userAccount.GoogleLogin(token);
        if (result.IsSuccess)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add(LogConstant.Property.AccountType, LogConstant.AccountType_Google);
            properties.Add(LogConstant.Property.Days, (DateTime.Now - store.License.AquisitionDateTime).Days);
            analytics.RecordEvent(LogConstant.Event.Login, properties);
        }
        ResponseReceived?.Invoke(result.IsSuccess);
    }
}
