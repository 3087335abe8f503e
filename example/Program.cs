// Example: uses the three clients against the stand-in service (start it first, see README).
using telmeren.API.IoT.Application;
using Core = telmeren.API.IoT.Core;
using PortalCore = telmeren.API.IoT.Portal.Core;

var core = new Core("http://localhost:11006");
Console.WriteLine("Core log-in: " + await core.LoginAsync("anna.berg", "Tulip-2024"));
// The null-forgiving operator is there because the list calls give null, not an exception, when
// the caller is not logged in or the service reports an error code.
var products = await core.GetProductList(new telmeren.API.IoT.ProductListRequest { tid = "esp32" });
foreach (var product in products!.list.product)
    Console.WriteLine($"  product {product.id}: {product.description}");

var portal = new PortalCore("http://localhost:11006");
Console.WriteLine("Portal log-in: " + await portal.LoginAsync("anna.berg", "Tulip-2024"));
var groups = await portal.GetGroupList(new telmeren.API.IoT.Portal.GroupListRequest { pid = "p-esp32-climate" });
foreach (var group in groups.list.group)
    Console.WriteLine($"  group {group.id}: {group.description} (parent {group.parent_id})");
var devices = await portal.GetDeviceList(new telmeren.API.IoT.Portal.DeviceListRequest { gid = "g-north" });
// The device list is keyed by device ID, so this walks the values; the tests read the keys
// instead.
foreach (var device in devices.list.device.Values)
    Console.WriteLine($"  device {device.id} ({device.target_id}), status {device.status}");

// The second argument names the application, and the route is built under it; for greenhouse the
// tests expect the application ID app-greenhouse.
var api = new Api(Api.Server.TestServer, "greenhouse");
Console.WriteLine("Api log-in: " + await api.LoginAsync("anna.berg", "Tulip-2024"));
var card = await api.GetUserCardAsync();
Console.WriteLine($"  user {card!.user.id}, level {card.user.level}, owns {string.Join(", ", card.device_list.Select(d => d.device_id))}");
var config = await api.GetUserConfigAsync();
// The port arrives as text, not as a number.
Console.WriteLine($"  MQTT broker {config!.mqtt.host}:{config.mqtt.port} as {config.cred.usr}");
foreach (var unit in config.list.unit)
    Console.WriteLine($"  unit {unit.name} ({unit.serial}) on {unit.device_id}");
// The filter 1 keeps only the caller's own devices whose status is 1.
var active = await api.GetDeviceList(new DeviceListRequest { filter = 1 });
Console.WriteLine("  devices with status 1: " + string.Join(", ", active!.list.device.Keys));
