/*
 * Checks the app's web-service clients against a local HTTP server from a shared fixture: update
 * checks, feedback posting, install and launch tracking, remote configuration and how the web
 * client handles failures. Each test builds its clients from the fixture's base address, so
 * requests to absolute URLs on other hosts still reach that server and get recorded there. Tests
 * that resolve helpers or view models first load modules into the static ServiceProvider.
 */
using System.Net;
using System.Net.Sockets;
using Boom3D.Services;
using Foundation.Api;
using Foundation.AppApi;
using Boom3D.Helpers;
using Foundation.Core;
using Xunit;

namespace Boom3D.Tests;

/// <summary>
/// The web-service clients against the stand-in vendor server on 127.0.0.1.
/// </summary>
[Collection("VendorServer")]
public class WebServicesTests
{
    const string FeedbackUrl = "https://www.vendor.example/faq/lib/contactsupport-mailer-app.php";

    /// <summary>
    /// xUnit shares one fixture across the collection, so its recorded State carries over from test
    /// to test.
    /// </summary>
    readonly VendorServerFixture _server;

    public WebServicesTests(VendorServerFixture server)
    {
        _server = server;
    }

    [Fact]
    public async Task UpdateCheckFindsANewerVersionOnlyForAnOldOne()
    {
        var updateApi = new RefitApiProvider(_server.BaseAddress).GetUpdateApi();

        var old = await updateApi.CheckUpdateAsync(new UpdateArgs { AppVersion = "1.0.3", AppIdentifier = "com.jalnoza.boom3dwin" });
        // Sends back the version the first check offered, so the server sees the newest version
        // and must report no update.
        var latest = await updateApi.CheckUpdateAsync(new UpdateArgs { AppVersion = old.Content.AppVersionAvailable });

        Assert.True(old.IsSuccessStatusCode);
        Assert.True(old.Content.IsUpdateAvailable);
        // The download link must point at the fixture server, not at an outside host.
        Assert.StartsWith(_server.BaseAddress.ToString(), old.Content.DownloadURL);
        Assert.True(latest.IsSuccessStatusCode);
        Assert.False(latest.Content.IsUpdateAvailable);
    }

    [Fact]
    public async Task FeedbackIsSentAndRecorded()
    {
        // FeedbackViewModel sends only what LibraryHelper.IsValidEmail accepts (its helper class
        // reads the store from the container).
        ServiceProvider.LoadModule(new AccountTests.NoRegistryStoreModule());
        // An address whose domain has no dot is rejected, and one with a domain suffix is
        // accepted.
        Assert.False(Helpers.LibraryHelper.IsValidEmail("listener@mail"));
        Assert.True(Helpers.LibraryHelper.IsValidEmail("listener@mail.example"));

        var client = new AppWebClient { BaseAddress = _server.BaseAddress };
        var feedback = new Dictionary<string, object>
        {
            { "subject", "Windows Feedback 1.0.3" },
            { "email", "listener@mail.example" },
            { "message", "The bass is great." },
            { "faqsource", "app" },
            { "deviceinfo", "" }
        };

        var reply = await client.PostAsync<WebResponseResult>(feedback, FeedbackUrl);

        Assert.Equal("1", reply.Status);
        Assert.Contains(_server.State.Feedback, f => f.Message == "The bass is great.");
    }

    [Fact]
    public void FeedbackFormShowsOnEveryOpeningOfThePopup()
    {
        // The title bar's feedback button runs FeedbackCommand of the view model MainPage takes
        // from the ServiceLocator.
        try
        {
            ServiceProvider.LoadModule(new CoreModule());
            ServiceProvider.LoadModule(new ViewModelModule());
            ServiceProvider.LoadModule(new AccountTests.NoRegistryStoreModule());
            var feedback = new ServiceLocator().FeedbackViewModel;

            // The command toggles the popup: open, closed, then open again on the third run, and
            // the panel must be visible again at that point.
            feedback.FeedbackCommand.Execute(null);
            feedback.FeedbackCommand.Execute(null);
            Assert.False(feedback.IsFeedbackPopupOpen);
            feedback.FeedbackCommand.Execute(null);

            Assert.True(feedback.IsFeedbackPopupOpen);
            Assert.True(feedback.IsFeedbackPanelVisibile);
        }
        finally
        {
            // Disposing in finally resets the static container even when an assertion fails.
            ServiceProvider.Dispose();
        }
    }

    [Fact]
    public async Task InstallIsAuthenticatedOnceAndLaunchesAreCounted()
    {
        var trackingApi = new RefitApiProvider(_server.BaseAddress).GetTrackingApi();
        var install = new TrackInstallArgs { DeviceId = "tracking-test-device", Product = "Boom 3D for Windows", Platform = "windows" };

        // Uses the same device id twice: the first call authenticates, and the repeat reports the
        // device as already installed.
        var first = await trackingApi.TrackInstallAsync(install);
        var again = await trackingApi.TrackInstallAsync(install);
        // The launch counts against the same id, so one launch gives a count of 1.
        var launch = await trackingApi.TrackLaunchAsync(new TrackLaunchArgs { WinSerial = "tracking-test-device", ApplicationType = "WebStore" });

        Assert.Equal(TrackInstallStatusCode.Authenticated, first.Content.StatusCode);
        Assert.Equal(TrackInstallStatusCode.AlreadyInstalled, again.Content.StatusCode);
        Assert.True(launch.IsSuccessStatusCode);
        Assert.Equal(1, launch.Content.Launches);
    }

    [Fact]
    public async Task RemoteConfigIsReadForTheCountry()
    {
        // The country code selects the config, and the static Properties are read only after Init
        // completes.
        await new RemoteConfigService(new AppApiProvider(_server.BaseAddress)).Init("IN");

        Assert.Equal(8, RemoteConfigService.Properties.RateAndReviewPromptCount);
    }

    [Fact]
    public async Task WebClientGivesNullWhenTheServerIsDownOrRefusesAndPostAsync2ReadsTheRefusal()
    {
        // Binding port 0 makes the OS choose a free port. Stopping the listener leaves nothing on
        // that port, so connections to it fail.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var down = new AppWebClient { BaseAddress = new Uri($"http://127.0.0.1:{closedPort}/") };
        var up = new AppWebClient { BaseAddress = _server.BaseAddress };
        var unknownSession = new Dictionary<string, object> { { "session", "none" }, { "userid", "none" } };

        // PostAsync gives null both when the connection fails and when the server refuses the
        // session. PostAsync2 instead returns the refusal's body with Status "0" and its Reason.
        Assert.Null(await down.PostAsync<WebResponseResult>(unknownSession, FeedbackUrl));
        Assert.Null(await up.PostAsync<WebResponseResult>(unknownSession, "https://partner.vendor.example/v1/license"));
        var refusal = await up.PostAsync2<WebResponseResult>(unknownSession, "https://login.vendor.example/api/profile");
        Assert.Equal("0", refusal.Status);
        Assert.Equal("unknown session", refusal.Reason);
    }
}
