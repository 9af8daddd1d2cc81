// Stand-in for the maker's app services: feedback mailer, in-app offers, update check, launch/install tracking and
// remote config. Paths and replies are listed at the top of Program.cs.
using System.Net.Mail;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace VendorServer;

public record FeedbackRequest(string Subject, string Email, string Message, string Faqsource, string Deviceinfo);
public record OfferRequest(string Country, string User_type, int Trial_day, int Expired_day, string Lang);
public record UpdateRequest(string AppVersion, string AppIdentifier);
public record LaunchRequest(string WinSerial, string ProductVersion, string Country);
public record InstallRequest(string DeviceId, string Version, string Country);

internal static class AppServices
{
    record Offer(string[] UserTypes, int MinTrialDay, int MaxTrialDay, string[] Countries, int DelayMinutes, JsonObject Notification);
    record LatestVersion(string Version, string ReleaseNotes, bool IsNetUpdateRequired);

    public static void Map(WebApplication app)
    {
        var offers = VendorServerApp.ReadData<Offer[]>("offers.json");
        var latest = VendorServerApp.ReadData<LatestVersion>("version.json");
        var config = VendorServerApp.ReadData<JsonObject>("config.json");

        app.MapPost("/faq/lib/contactsupport-mailer-app.php", (FeedbackRequest feedback, VendorState state) =>
        {
            if (!IsEmail(feedback.Email))
                return Results.Json(new { status = "0", reason = "invalid email" });
            if (string.IsNullOrWhiteSpace(feedback.Message))
                return Results.Json(new { status = "2", reason = "empty message" });
            state.Feedback.Enqueue(feedback);
            return Results.Json(new { status = "1", reason = "sent" });
        });

        app.MapPost("/wininappoffer/checkinappoffer_v2", (OfferRequest request, HttpRequest http) =>
            Results.Json(new { notifications = Matching(offers, request, $"{http.Scheme}://{http.Host}").ToList() }));

        // The page a General offer's button opens (its cta_url in data/offers.json).
        app.MapGet("/news", () => Account.Page("New radio stations are in the radio tab."));

        app.MapPost("/wininappoffer/checkinappoffer", () =>
        {
            // The older client sends no app state: it gets the first offer for trial users.
            var n = Matching(offers, new OfferRequest(null, "trial", 0, 0, null), "").FirstOrDefault();
            return n is null
                ? Results.Json(new { OfferAvailable = 0 })
                : Results.Json(new { OfferAvailable = 1, InvokeAfter = 120, OfferTitle = (string)n["title"], OfferCoupon = (string)n["coupon_code"], OfferDesc = (string)n["description"] });
        });

        app.MapPost("/app/update", (UpdateRequest request, HttpContext context) =>
        {
            if (!Version.TryParse(request.AppVersion, out var current))
                return Results.BadRequest(new { reason = "appVersion is not a version" });
            var available = Version.Parse(latest.Version);
            if (current >= available)
                return Results.Json(new { isUpdateAvailable = false, appVersionAvailable = latest.Version });
            return Results.Json(new
            {
                isUpdateAvailable = true,
                isNetUpdateRequired = latest.IsNetUpdateRequired,
                appVersionAvailable = latest.Version,
                downloadURL = $"{context.Request.Scheme}://{context.Request.Host}/app/update/download/{latest.Version}",
                releaseNotes = latest.ReleaseNotes
            });
        });

        // A blank placeholder stands in for the installer.
        app.MapGet("/app/update/download/{version}", (string version) =>
            Results.File(new byte[1024], "application/octet-stream", $"update_{version}.msi"));

        app.MapPost("/app/track/launch", (LaunchRequest launch, VendorState state) =>
        {
            if (string.IsNullOrEmpty(launch.WinSerial))
                return Results.BadRequest(new { reason = "winSerial is missing" });
            return Results.Json(new { status = "ok", launches = state.Launches.AddOrUpdate(launch.WinSerial, 1, (_, n) => n + 1) });
        });

        app.MapPost("/app/track/install", (InstallRequest install, VendorState state) =>
        {
            if (string.IsNullOrEmpty(install.DeviceId))
                return Results.BadRequest(new { reason = "deviceId is missing" });
            var isNew = state.Installs.TryAdd(install.DeviceId, JsonSerializer.SerializeToElement(install, VendorServerApp.Json));
            return Results.Json(new { statusCode = isNew ? "Authenticated" : "AlreadyInstalled" });
        });

        // Older Track.cs reports: recorded by device serial, answered like an account reply.
        app.MapPost("/tracking/launch", (JsonObject body, VendorState state) => RecordLegacy(body, state));
        app.MapPost("/tracking/install", (JsonObject body, VendorState state) => RecordLegacy(body, state));

        app.MapGet("/app/config", (string country) =>
        {
            var properties = config["default"].DeepClone().AsObject();
            if (country != null && config["countries"]?[country.ToUpperInvariant()] is JsonObject overrides)
                foreach (var (key, value) in overrides)
                    properties[key] = value?.DeepClone();
            return Results.Json(properties);
        });
    }

    static bool IsEmail(string email) =>
        MailAddress.TryCreate(email?.Trim(), out var address) && address.Address == email.Trim() && address.Host.Contains('.');

    /// <summary>
    /// Offers for the app state (purchased, trial, trialextended, expired), trial day and country, each shown a few
    /// minutes from now. A cta_url that is a path is made an address on this server (host).
    /// </summary>
    static IEnumerable<JsonObject> Matching(Offer[] offers, OfferRequest request, string host) =>
        offers.Where(o => o.UserTypes.Contains(request.User_type ?? "", StringComparer.OrdinalIgnoreCase)
                       && request.Trial_day >= o.MinTrialDay && request.Trial_day <= o.MaxTrialDay
                       && (o.Countries.Length == 0 || o.Countries.Contains(request.Country ?? "", StringComparer.OrdinalIgnoreCase)))
              .Select(o =>
              {
                  var n = o.Notification.DeepClone().AsObject();
                  n["preferredDisplayTime"] = DateTime.Now.AddMinutes(o.DelayMinutes).ToString("yyyy-MM-ddTHH:mm:ss");
                  if ((string)n["cta_url"] is { } url && url.StartsWith('/'))
                      n["cta_url"] = host + url;
                  return n;
              });

    static IResult RecordLegacy(JsonObject body, VendorState state)
    {
        var serial = (string)body["win_serial"];
        if (string.IsNullOrEmpty(serial))
            return Results.BadRequest(new { status = "0", reason = "win_serial is missing" });
        state.Launches.AddOrUpdate(serial, 1, (_, n) => n + 1);
        return Results.Json(new { status = "1" });
    }
}
