/*
 * Checks how the three clients handle failure: a wrong password, a non-JSON error body, a list
 * call without log-in and an unknown product or group. In each case the clients report false or
 * null.
 */
using IoT = telmeren.API.IoT;
using Portal = telmeren.API.IoT.Portal;

namespace Tests;

[Collection("stand-in")]
public class RulesTests(StandInFixture standIn)
{
    [Fact]
    public async Task AWrongPasswordGivesFalse()
    {
        Assert.False(await standIn.Core().LoginAsync("anna.berg", "wrong"));
        Assert.False(await standIn.Portal().LoginAsync("anna.berg", "wrong"));
        Assert.False(await standIn.Api().LoginAsync("anna.berg", "wrong"));
    }

    [Fact]
    public async Task AnErrorBodyThatIsNotJsonGivesFalse()
    {
        // Nothing is served under /none, so the stand-in answers 404 with an empty body.
        var url = standIn.Url + "/none";
        // None of the three log-ins throws on the empty 404 body; each reports false.
        Assert.False(await standIn.Core(url).LoginAsync("anna.berg", "Tulip-2024"));
        Assert.False(await standIn.Portal(url).LoginAsync("anna.berg", "Tulip-2024"));
        Assert.False(await standIn.Api(url: url).LoginAsync("anna.berg", "Tulip-2024"));
    }

    [Fact]
    public async Task AListCallBeforeLogInGivesNull()
    {
        Assert.Null(await standIn.Core().GetProductList());
        Assert.Null(await standIn.Portal().GetDeviceList());
        Assert.Null(await standIn.Api().GetDeviceList());
    }

    [Fact]
    public async Task AnUnknownProductOrGroupGivesNull()
    {
        var core = await standIn.LoggedInCore();
        Assert.Null(await core.GetGroupList(new IoT.GroupListRequest { pid = "p-none" }));
        Assert.Null(await core.GetDeviceList(new IoT.DeviceListRequest { gid = "g-none" }));
        var portal = await standIn.LoggedInPortal();
        Assert.Null(await portal.GetGroupList(new Portal.GroupListRequest { pid = "p-none" }));
        Assert.Null(await portal.GetDeviceList(new Portal.DeviceListRequest { pid = "p-none" }));
    }

    [Fact]
    public async Task RecursiveZeroLeavesOutSubGroups()
    {
        // The device-list tests show that the default, recursive 1, takes in the sub-groups.
        var core = await standIn.LoggedInCore();
        // With recursive 0 the set of groups holds only the given gid, so the device from the
        // sub-group is dropped.
        Assert.Equal(["d-0002"], (await core.GetDeviceList(new IoT.DeviceListRequest { gid = "g-north-house1", recursive = 0 }))!.list.device.Keys);
        var portal = await standIn.LoggedInPortal();
        Assert.Equal(["d-0002"], (await portal.GetDeviceList(new Portal.DeviceListRequest { gid = "g-north-house1", recursive = 0 })).list.device.Keys);
    }
}
