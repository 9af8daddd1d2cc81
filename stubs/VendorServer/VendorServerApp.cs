// Stand-in for the maker's web services: builds the loopback server and holds what it records in memory.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace VendorServer;

public static class VendorServerApp
{
    /// <summary>
    /// Builds the server; pass --urls http://127.0.0.1:PORT (port 0 picks a free one).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        builder.Services.AddSingleton<VendorState>();
        var app = builder.Build();
        AppServices.Map(app);
        Account.Map(app);
        RadioCatalogue.Map(app);
        return app;
    }

    internal static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Reads one of the data files that ship inside the server (data/*.json).
    /// </summary>
    internal static T ReadData<T>(string name)
    {
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        return JsonSerializer.Deserialize<T>(stream, Json);
    }
}

/// <summary>
/// What the server was sent: feedback, launches, installs, accounts and sessions.
/// </summary>
public class VendorState
{
    public ConcurrentQueue<FeedbackRequest> Feedback { get; } = new();
    public ConcurrentDictionary<string, int> Launches { get; } = new();
    public ConcurrentDictionary<string, JsonElement> Installs { get; } = new();
    internal ConcurrentDictionary<string, Account.Member> Accounts { get; } = new();
    internal ConcurrentDictionary<string, string> Sessions { get; } = new();
}
