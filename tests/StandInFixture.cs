using Microsoft.AspNetCore.Builder;
using telmeren.API.IoT.Application;
using PortalCore = telmeren.API.IoT.Portal.Core;

namespace Tests;

/// <summary>Starts the stand-in service on a free loopback port for the tests and stops it after.</summary>
public sealed class StandInFixture : IAsyncLifetime
{
    /// <summary>
    /// Port 0 lets the operating system pick a free loopback port.
    /// </summary>
    private readonly WebApplication app = Stubs.StandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });

    /// <summary>
    /// The address is read after start, when it carries the port that was actually bound.
    /// </summary>
    public string Url => app.Urls.First();

    public telmeren.API.IoT.Core Core(string? url = null) => new(url ?? Url);

    public PortalCore Portal(string? url = null) => new(url ?? Url);

    public Api Api(string application = "greenhouse", string? url = null) => new(new Api.Server { Name = "telmeren/iot-server", Url = url ?? Url }, application);

    public async Task<telmeren.API.IoT.Core> LoggedInCore()
    {
        var core = Core();
        Assert.True(await core.LoginAsync("anna.berg", "Tulip-2024"));
        return core;
    }

    public async Task<PortalCore> LoggedInPortal()
    {
        var portal = Portal();
        Assert.True(await portal.LoginAsync("anna.berg", "Tulip-2024"));
        return portal;
    }

    public Task InitializeAsync() => app.StartAsync();

    public async Task DisposeAsync() => await app.DisposeAsync();
}

[CollectionDefinition("stand-in")]
public class StandInCollection : ICollectionFixture<StandInFixture>
{
}
