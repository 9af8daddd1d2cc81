using Boom3D.Helpers;
using Boom3D.Services;
using Boom3D.Store;
using Boom3D.Store.Models;
using Foundation.AccountApi;
using Foundation.Api.MicrosoftStore;
using Foundation.Common;
using Foundation.Core;
using Foundation.Core.Services;
using Xunit;

namespace Boom3D.Tests;

/// <summary>
/// The account, licence, trial and store calls as the program makes them (UserService over
/// Store/WebStoreServices, TelranixServices, MicrosoftServices), against the stand-in server on
/// 127.0.0.1.
/// </summary>
[Collection("VendorServer")]
public class AccountTests
{
    readonly AppWebClient _client;
    readonly UserService _users;

    public AccountTests(VendorServerFixture server)
    {
        // The account requests carry LibraryHelper.GetDeviceID(), whose helper class reads the
        // store from the container; the program's stores keep their licence in the registry,
        // which this machine lacks.
        ServiceProvider.LoadModule(new NoRegistryStoreModule());
        _client = new AppWebClient { BaseAddress = server.BaseAddress };
        _users = new UserService(new WebStoreServices(_client, Settings.Default));
    }

    static string NewEmail() => $"listener-{Guid.NewGuid():N}@mail.example";

    [Fact]
    public async Task SignupThenLoginGivesALoggedInUserWhoHasNotPurchased()
    {
        var email = NewEmail();

        var signup = await _users.SignUpAsync(email, "s3cret!", "Listener", new LoopbackController().RedirectUri);
        var login = await _users.LoginAsync(email, "s3cret!");
        var profile = await _users.GetUserProfileAsync();

        Assert.True(signup.IsSuccess);
        Assert.True(login.IsSuccess);
        Assert.Equal(LoginStatusCode.ValidationSucceed, login.Value.StatusCode);
        Assert.True(profile.IsSuccess);
        Assert.Equal(email, profile.Value.EmailId);
        Assert.Empty(profile.Value.Purchases);
        Assert.Null(profile.Value.ActivePurchase);
    }

    [Fact]
    public async Task AWrongPasswordIsRefusedWithItsCode()
    {
        var email = NewEmail();
        await _users.SignUpAsync(email, "s3cret!", "Listener", "");

        var login = await _users.LoginAsync(email, "guess");
        var page = new LoginPageViewModel(new NoRegistryStore(), new ServiceLogin(_users), null) { Email = email, Password = "guess" };
        string shown = null;
        page.ResponseReceived += _ => shown = page.ServerResponse;
        await page.LoginCommand.ExecuteAsync(null);

        Assert.False(login.IsSuccess);
        Assert.Equal(1004, login.Error.Code);
        Assert.Equal(Loc.LocStrings.Incorrect_Password_Entered, shown);
    }

    [Fact]
    public async Task ForgotPasswordIsSentOnlyForAKnownAddress()
    {
        var email = NewEmail();
        await _users.SignUpAsync(email, "s3cret!", "Listener", "");

        var known = await _users.ResetPasswordAsync(email);
        var unknown = await _users.ResetPasswordAsync(NewEmail());
        var empty = await _users.ResetPasswordAsync("");

        Assert.True(known.IsSuccess);
        Assert.False(unknown.IsSuccess);
        Assert.False(empty.IsSuccess);
    }

    [Fact]
    public async Task CheckAccountSendsAnUnknownEmailToSignupAPasswordAccountToLoginAndAGoogleUserToSocialLogin()
    {
        var google = new SocialUser { EmailID = NewEmail(), UserID = "g-1", Name = "Listener", AccessToken = "token", SocialMediaType = SocialMediaType.GOOGLE };

        var unknown = await _users.GetEmailInfoAsync(NewEmail());
        var social = await _users.SocialAuthAsync(google);
        var known = await _users.GetEmailInfoAsync(google.EmailID);
        var member = NewEmail();
        await _users.SignUpAsync(member, "s3cret!", "Listener", "");
        var withPassword = await _users.GetEmailInfoAsync(member);

        Assert.Equal(EmailStatus.NotExist, unknown.Value);
        Assert.True(social.IsSuccess);
        Assert.Equal(EmailStatus.ExistConfirmedGoogle, known.Value);
        Assert.Equal(EmailStatus.ExistNotConfirmed, withPassword.Value);
    }

    [Fact]
    public async Task LogoutEndsTheSessionSoTheProfileIsRefusedAsUnknown()
    {
        var email = NewEmail();
        await _users.SignUpAsync(email, "s3cret!", "Listener", "");
        await _users.LoginAsync(email, "s3cret!");

        var logout = await _users.LogoutAsync();
        var profile = await _users.GetUserProfileAsync();

        Assert.True(logout.IsSuccess);
        Assert.False(profile.IsSuccess);
        Assert.Equal(1003, profile.Error.Code);
    }

    [Fact]
    public async Task ALicenceKeyIsRefused()
    {
        var email = NewEmail();
        await _users.SignUpAsync(email, "s3cret!", "Listener", "");
        await _users.LoginAsync(email, "s3cret!");

        var register = await _users.RegisterKeyAsync(email, "AAAA-BBBB-CCCC-DDDD");

        Assert.NotEqual(RegisterKeyStatus.Ok, register.Value.StatusCode);
        Assert.Equal(RegisterKeyStatus.BadRequest, register.Value.StatusCode);
    }

    [Fact]
    public async Task ATrialRequestIsRefusedAndTheStoreStaysUnpaid()
    {
        var email = NewEmail();
        await _users.SignUpAsync(email, "s3cret!", "Listener", "");
        await _users.LoginAsync(email, "s3cret!");
        var store = new MicrosoftServices(_client);

        var trial = await new TelranixServices(_client, Settings.Default).AquireTrial(email, "TRIAL-KEY", new LoopbackController().RedirectUri);
        var profile = await _users.GetUserProfileAsync();
        var token = await store.GetToken();
        var collection = await store.GetCollectionAsync("customer");

        Assert.False(trial.IsSuccess);
        Assert.Equal(TrialResponse.InvalidKey, trial.Response);
        Assert.Null(profile.Value.ActivePurchase);
        Assert.True(token.IsSuccess);
        Assert.True(collection.IsSuccess);
        Assert.DoesNotContain(collection.Value.Items, item => item.IsFull);
    }

    [Fact]
    public async Task TheLoopbackAddressHandsOnTheUserOfARedirect()
    {
        var loopback = new LoopbackController();
        var redirected = new TaskCompletionSource<ResponseUrlModel>();
        loopback.WebLoginRedirect += user => redirected.TrySetResult(user);

        var receiving = loopback.ReceiveCodeAsync();
        using var http = new HttpClient();
        await http.GetStringAsync(loopback.RedirectUri + "?userid=u-7&session=s-7");
        var user = await redirected.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal("u-7", user.UserId);
        Assert.Equal("s-7", user.Session);
    }

    internal sealed class NoRegistryStoreModule : IModule
    {
        public void OnLoad(IBinder binder) => binder.Bind<IStore, NoRegistryStore>(true);

        public void Dispose() { }
    }

    /// <summary>
    /// The login call of the program's UserAccount, whose licence lives in the registry.
    /// </summary>
    sealed class ServiceLogin(UserService users) : IUserAccount
    {
        public async Task<Result> Login(string email, string password) => await users.LoginAsync(email, password);
        public LicenseInfo License => null;
        public IUser User => null;
        public event Action LoginSuccess { add { } remove { } }
        public Task<EmailStatus> CheckAccount(string email) => throw new NotSupportedException();
        public Task<Result> SignUp(string email, string password, string name) => throw new NotSupportedException();
        public Task<Result> ForgotPassword(string email) => throw new NotSupportedException();
        public Task<Result> ResendVerificationEmail(string email) => throw new NotSupportedException();
        public Task<Result> FacebookLogin() => throw new NotSupportedException();
        public Task<Result> GoogleLogin(Google.Apis.Auth.OAuth2.UserCredential userCredential) => throw new NotSupportedException();
        public Task<Result> Logout() => throw new NotSupportedException();
        public Task<PurchaseState> GetPurchaseState() => throw new NotSupportedException();
        public Task<bool> UpdateUserAsync() => throw new NotSupportedException();
        public Task<RegisterKeyStatus> RegisterKey(string email, string key) => throw new NotSupportedException();
        public Task<T> AquireTrial<T>(string email = "", string key = "") => throw new NotSupportedException();
        public Task<T> GetTrialStatus<T>(string emailId = "", string key = "") => throw new NotSupportedException();
    }

    sealed class NoRegistryStore : IStore
    {
        public StorePrice Price => null;
        public LicenseInfo License => null;
        public DateTime StoreInitDateTime => default;
        public Task<StoreInitState> Init() => throw new NotSupportedException();
        public Task<PurchaseState> GetPurchaseStateAsync() => throw new NotSupportedException();
        public Task<PurchaseState> Purchase() => throw new NotSupportedException();
        public Task<TrialResponse> AquireTrial(string email = "", string key = "", Action<TrialResponse> AquireTrialCallback = null) => throw new NotSupportedException();
    }
}
