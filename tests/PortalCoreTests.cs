using telmeren.API.IoT.Portal;

namespace Tests;

[Collection("stand-in")]
public class PortalCoreTests(StandInFixture standIn)
{
    [Fact]
    public async Task ListsTheProductsOfATarget()
    {
        var products = await (await standIn.LoggedInPortal()).GetProductList(new ProductListRequest { tid = "esp32" });
        Assert.Equal(["p-esp32-climate", "p-esp32-valve"], products.list.product.Select(p => p.id));
    }

    [Fact]
    public async Task ListsTheGroupsOfAProduct()
    {
        var groups = await (await standIn.LoggedInPortal()).GetGroupList(new GroupListRequest { pid = "p-esp32-climate" });
        Assert.Equal(["g-north", "g-north-house1", "g-north-house1-bench"], groups.list.group.Select(g => g.id));
        // Index 1 is g-north-house1, whose parent is the top group g-north.
        Assert.Equal("g-north", groups.list.group[1].parent_id);
    }

    [Fact]
    public async Task ListsTheSecureDevicesOfAGroupAndItsSubGroups()
    {
        var devices = await (await standIn.LoggedInPortal()).GetDeviceList(new DeviceListRequest { gid = "g-north-house1" });
        // The sub-group device d-0003 is included here as it is in the Core test.
        Assert.Equal(["d-0002", "d-0003"], devices.list.device.Keys);
    }
}
