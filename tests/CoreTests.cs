using telmeren.API.IoT;

namespace Tests;

[Collection("stand-in")]
public class CoreTests(StandInFixture standIn)
{
    [Fact]
    public async Task ListsTheProductsOfATarget()
    {
        var products = await (await standIn.LoggedInCore()).GetProductList(new ProductListRequest { tid = "esp32" });
        // Only products whose target_id equals the tid are listed.
        Assert.Equal(["p-esp32-climate", "p-esp32-valve"], products!.list.product.Select(p => p.id));
    }

    [Fact]
    public async Task ListsTheGroupsOfAProduct()
    {
        var groups = await (await standIn.LoggedInCore()).GetGroupList(new GroupListRequest { pid = "p-esp32-climate" });
        Assert.Equal(["g-north", "g-north-house1", "g-north-house1-bench"], groups!.list.group.Select(g => g.id));
    }

    [Fact]
    public async Task ListsTheSecureDevicesOfAGroupAndItsSubGroups()
    {
        var devices = await (await standIn.LoggedInCore()).GetDeviceList(new DeviceListRequest { gid = "g-north-house1" });
        // d-0003 comes from a sub-group of g-north-house1; with recursive 0 the same call gives
        // only d-0002.
        Assert.Equal(["d-0002", "d-0003"], devices!.list.device.Keys);
        Assert.Equal("esp32", devices.list.device["d-0003"].target_id);
    }
}
