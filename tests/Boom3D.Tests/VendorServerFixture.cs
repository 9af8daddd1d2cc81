using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using VendorServer;
using Xunit;

namespace Boom3D.Tests;

/// <summary>
/// Starts the stand-in vendor server (stubs/VendorServer) in-process on 127.0.0.1 with a free port.
/// Use as a class fixture, or through the "VendorServer" collection.
/// </summary>
public sealed class VendorServerFixture : IAsyncLifetime
{
    WebApplication _app;

    /// <summary>
    /// For example http://127.0.0.1:41234/ (ends with a slash).
    /// </summary>
    public Uri BaseAddress { get; private set; }

    /// <summary>
    /// What the server was sent (feedback, launches, installs).
    /// </summary>
    public VendorState State => _app.Services.GetRequiredService<VendorState>();

    public async Task InitializeAsync()
    {
        _app = VendorServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
        await _app.StartAsync();
        var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        BaseAddress = new Uri(address.TrimEnd('/') + "/");
    }

    public async Task DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}

[CollectionDefinition("VendorServer")]
public class VendorServerCollection : ICollectionFixture<VendorServerFixture> { }
