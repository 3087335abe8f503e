using telmeren.API.IoT.Application;

namespace Tests;

[Collection("stand-in")]
public class ApiTests(StandInFixture standIn)
{
    /// <summary>
    /// Asserting the log-in here means a later failure comes from the call under test, not from a
    /// missing token.
    /// </summary>
    private async Task<Api> LoggedIn(string username, string password)
    {
        var api = standIn.Api();
        Assert.True(await api.LoginAsync(username, password));
        return api;
    }

    [Fact]
    public async Task GetsTheCallersUserCard()
    {
        var card = await (await LoggedIn("marco.rossi", "Freezer#88")).GetUserCardAsync();
        Assert.Equal("u-1002", card!.user.id);
        Assert.Equal(1, card.user.level);
        // The card lists only the devices whose owner is the caller, in data order.
        Assert.Equal(["d-0004", "d-0005", "d-0006"], card.device_list.Select(d => d.device_id));
    }

    [Fact]
    public async Task GetsTheCallersUserConfig()
    {
        var config = await (await LoggedIn("anna.berg", "Tulip-2024")).GetUserConfigAsync();
        Assert.Equal("gh_anna", config!.cred.usr);
        Assert.Equal("8883", config.mqtt.port);
        // The single device is the first of the caller's devices, here the first of the three in
        // the list below.
        Assert.Equal("d-0001", config.device.id);
        Assert.Equal("app-greenhouse", config.application.id);
        Assert.Equal("4821", config.user.pin);
        Assert.Equal(["d-0001", "d-0002", "d-0003"], config.list.device.Select(d => d.id));
        // Only units whose device belongs to the caller are returned.
        Assert.Equal(["un-01", "un-02", "un-03"], config.list.unit.Select(u => u.id));
    }

    [Fact]
    public async Task ListsTheCallersDevicesWithAStatus()
    {
        var devices = await (await LoggedIn("anna.berg", "Tulip-2024")).GetDeviceList(new DeviceListRequest { filter = 1 });
        // Of anna.berg's three devices, d-0003 is left out because its status is not 1.
        Assert.Equal(["d-0001", "d-0002"], devices!.list.device.Keys);
    }

    [Fact]
    public async Task PortalUserLogsInThroughPortal()
    {
        // Each call uses a new client, so a token from one log-in cannot carry over to the next.
        Assert.True(await standIn.Api().LoginAsync("portal.admin", "Portal!Admin7", isPortalUser: true));
        Assert.False(await standIn.Api().LoginAsync("portal.admin", "Portal!Admin7"));
        Assert.False(await standIn.Api().LoginAsync("anna.berg", "Tulip-2024", isPortalUser: true));
    }
}
