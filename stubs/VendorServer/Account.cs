// Stand-in for the maker's sign-in, licence, trial and store services: a plain sign-in that knows the accounts it was
// told about at signup (or by a social login); licence and trial calls always refuse; nothing is ever paid.
// Paths and replies are listed at the top of Program.cs.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace VendorServer;

internal static class Account
{
    internal record Member(string Email, string Password, string Name, string UserId, string Source, long CreatedAt);

    public static void Map(WebApplication app)
    {
        app.MapPost("/api/auth/token", (JsonObject body) => string.IsNullOrEmpty(Str(body, "deviceid"))
            ? Refuse(1000, "deviceid is missing")
            : Results.Json(new { appaccesstoken = Guid.NewGuid().ToString("N") }));

        app.MapPost("/api/register", (JsonObject body, VendorState state) =>
        {
            var email = Str(body, "email")?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(Str(body, "password")))
                return Refuse(1000, "email and password are required");
            var member = new Member(email, Str(body, "password"), Str(body, "name"), Guid.NewGuid().ToString("N"), "custom", Now());
            if (!state.Accounts.TryAdd(email, member))
                return Refuse(1006, "an account with this email exists");
            return Results.Json(new { status = "1", reason = "registered", userid = member.UserId, source = member.Source, created_at = member.CreatedAt });
        });

        app.MapPost("/api/login", (JsonObject body, VendorState state) =>
        {
            if (!state.Accounts.TryGetValue(Str(body, "email")?.Trim().ToLowerInvariant() ?? "", out var member))
                return Refuse(1005, "no account with this email");
            if (member.Password != Str(body, "password"))
                return Refuse(1004, "wrong password");
            return SignIn(member, state);
        });

        app.MapPost("/api/login/social", (JsonObject body, VendorState state) =>
        {
            var info = body["user_info"] as JsonObject;
            var email = (Str(body, "emailid") is { Length: > 0 } e ? e : Str(info, "emailID"))?.ToLowerInvariant();
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(Str(body, "access_token")))
                return Refuse(1000, "social user and access token are required");
            var member = state.Accounts.GetOrAdd(email, _ => new Member(email, null, Str(body, "username"), Guid.NewGuid().ToString("N"), Str(body, "source"), Now()));
            return SignIn(member, state);
        });

        app.MapPost("/api/logout", (JsonObject body, VendorState state) =>
            state.Sessions.TryRemove(Str(body, "session") ?? "", out _)
                ? Results.Json(new { status = "1", reason = "logged out" })
                : Refuse(1003, "unknown session"));

        app.MapPost("/api/profile", (JsonObject body, VendorState state) =>
        {
            var session = Str(body, "session") ?? "";
            if (!state.Sessions.TryGetValue(session, out var email) || state.Accounts[email].UserId != Str(body, "userid"))
                return Refuse(1003, "unknown session");
            var m = state.Accounts[email];
            return Results.Json(new
            {
                emailid = m.Email, username = m.Name, offer = false, installed_at = m.CreatedAt.ToString(), userid = m.UserId,
                devices = new[] { new { deviceid = Str(body, "deviceid"), platform = "windows", session, boom3d = true } },
                purchases = Array.Empty<object>(), source = m.Source, session, created_at = m.CreatedAt.ToString()
            });
        });

        app.MapPost("/api/account/check", (JsonObject body, VendorState state) =>
        {
            if (!state.Accounts.TryGetValue(Str(body, "email")?.Trim().ToLowerInvariant() ?? "", out var m))
                return Results.Json(new { status = "NotExist" });
            var status = m.Password != null ? "ExistNotConfirmed" : m.Source == "google" ? "ExistConfirmedGoogle" : "ExistConfirmedFacebook";
            return Results.Json(new { status, source = m.Source });
        });

        // No mail is sent by the stand-in; a known address is answered as done. The client hands on only the reason of
        // a forgot-password answer, so its refusal carries none.
        app.MapPost("/api/email/resend", (JsonObject body, VendorState state) => Known(state, Str(body, "e"), "confirmation mail sent"));
        app.MapPost("/api/password/forgot", (JsonObject body, VendorState state) => Known(state, Str(body, "email"), "password reset mail sent", null));

        // The licence server always refuses.
        app.MapPost("/api/key/register", () => Results.Json(new { status = "0", statusCode = "BadRequest", reason = "licence key not accepted" }));
        app.MapPost("/api/key/unregister", () => Refuse(1007, "no licence to unregister"));

        // The store's purchase collection is always empty: unpaid.
        app.MapPost("/api/store/token", () => Results.Json(new { accessToken = Guid.NewGuid().ToString("N") }));
        app.MapPost("/api/store/collection", () => Results.Json(new { items = Array.Empty<object>() }));

        // Trial acquisition and trial status always refuse.
        var trialRefused = new { isSuccess = false, status = 403, code = "InvalidKey", data = "trial not available", isExpired = false };
        app.MapPost("/v1/license", () => Results.Json(trialRefused, statusCode: 403));
        app.MapGet("/v1/license", () => Results.Json(trialRefused, statusCode: 403));

        app.MapGet("/profile/info/{deviceId}/{token}/{userId}/{session}", (string session, VendorState state) =>
            Page(state.Sessions.TryGetValue(session, out var email) ? $"Signed in as {email}." : "Not signed in."));
        app.MapGet("/store", () => Page("Purchases are not available from this stand-in."));
    }

    static IResult SignIn(Member member, VendorState state)
    {
        var session = Guid.NewGuid().ToString("N");
        state.Sessions[session] = member.Email;
        return Results.Json(new
        {
            status = "1", statusCode = "ValidationSucceed", reason = "", userid = member.UserId, session,
            source = member.Source, installed_at = member.CreatedAt, created_at = member.CreatedAt, offer = false
        });
    }

    static IResult Known(VendorState state, string email, string done, string refused = "no account with this email") =>
        state.Accounts.ContainsKey(email?.Trim().ToLowerInvariant() ?? "")
            ? Results.Json(new { status = "1", reason = done })
            : Refuse(1005, refused);

    // A refusal is an answer (HTTP 200), as the client reads it: it keeps a reply's body only on success.
    static IResult Refuse(int code, string reason) =>
        Results.Json(new { status = "0", code, reason });

    internal static IResult Page(string text) =>
        Results.Content($"<!DOCTYPE html><html><body><p>{System.Net.WebUtility.HtmlEncode(text)}</p></body></html>", "text/html");

    static string Str(JsonObject body, string key) => body?[key]?.ToString();

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
}
