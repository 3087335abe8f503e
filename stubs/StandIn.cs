// Stand-in for the remote IoT device-management service: serves the routes of Core, Portal.Core
// and Api from the data in data.json, with log-in tokens kept in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Stubs;

public static class StandIn
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://localhost:11006");
        var app = builder.Build();
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
        var tokens = new ConcurrentDictionary<string, JsonNode>();

        IEnumerable<JsonNode> Items(string kind) => data[kind]!.AsArray().Select(n => n!);
        JsonNode? Find(string kind, string? id) => Items(kind).FirstOrDefault(n => (string?)n["id"] == id);
        IEnumerable<JsonNode> Owned(JsonNode user) => Items("devices").Where(d => (string?)d["owner"] == (string?)user["id"]);

        IResult Answer(int code, string message, JsonNode? result = null, int http = 200) => Results.Json(new JsonObject
        {
            ["code"] = code, ["status"] = code == 200, ["message"] = message, ["result"] = result
        }, statusCode: http);
        IResult List(string kind, IEnumerable<JsonNode> items) => Answer(200, "OK", new JsonObject
        {
            ["list"] = new JsonObject { [kind] = new JsonArray(items.Select(n => n.DeepClone()).ToArray()) }
        });
        IResult Keyed(IEnumerable<JsonNode> devices) => Answer(200, "OK", new JsonObject
        {
            ["list"] = new JsonObject { ["device"] = new JsonObject(devices.Select(d => KeyValuePair.Create((string)d["id"]!, (JsonNode?)d.DeepClone()))) }
        });

        // Hands the user a new token through answer, or 401 when no user passed the password check.
        IResult Login(JsonNode? user, Func<string, IResult> answer)
        {
            if (user == null)
                return Answer(401, "Wrong user or password", http: 401);
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            tokens[token] = user;
            return answer(token);
        }

        JsonNode? CheckPassword(JsonObject body, string userField, string passwordField, Func<JsonNode, bool> allowed) =>
            Items("users").FirstOrDefault(u => (string?)u["username"] == (string?)body[userField]
                && (string?)u["password"] == (string?)body[passwordField] && allowed(u));

        // Every route reads a JSON body; all but the log-ins need a live bearer token.
        void Post(string route, bool authorized, Func<JsonObject, JsonNode?, HttpContext, IResult> handle) =>
            app.MapPost(route, async (HttpContext ctx) =>
            {
                var body = await ctx.Request.ReadFromJsonAsync<JsonObject>() ?? new JsonObject();
                JsonNode? caller = null;
                var header = ctx.Request.Headers.Authorization.ToString().Split(' ', 2);
                if (header.Length == 2 && header[0].Equals("Bearer", StringComparison.OrdinalIgnoreCase))
                    tokens.TryGetValue(header[1], out caller);
                if (authorized && caller == null)
                    return Answer(401, "Not logged in", http: 401);
                return handle(body, caller, ctx);
            });

        Post("/iot/user/login.php", false, (body, _, _) =>
            Login(CheckPassword(body, "usr", "pwd", _ => true), token => Answer(200, "OK", token)));
        Post("/tenant/currentTenant", false, (body, _, _) =>
            Login(CheckPassword(body, "username", "password", _ => true), token => Results.Json(new JsonObject { ["access_token"] = token })));

        foreach (var (products, groups, devices) in new[]
        {
            ("/iot/product/list.php", "/iot/group/list.php", "/iot/device/list.php"),
            ("/inventory/products/search", "/inventory/device-groups/search", "/inventory/product/products/device-info")
        })
        {
            Post(products, true, (body, _, _) =>
            {
                var tid = (string?)body["tid"];
                return List("product", Items("products").Where(p => tid == null || (string?)p["target_id"] == tid));
            });

            Post(groups, true, (body, _, _) =>
            {
                var pid = (string?)body["pid"];
                if (pid != null && Find("products", pid) == null)
                    return Answer(404, "Product not found");
                return List("group", Items("groups").Where(g => pid == null || (string?)g["product_id"] == pid));
            });

            Post(devices, true, (body, _, _) =>
            {
                string? pid = (string?)body["pid"], gid = (string?)body["gid"];
                if (pid != null && Find("products", pid) == null)
                    return Answer(404, "Product not found");
                if (gid != null && Find("groups", gid) == null)
                    return Answer(404, "Group not found");
                var inGroups = new HashSet<string?> { gid };
                // With recursive 1, take in the groups below gid at any depth.
                for (bool grown = (int?)body["recursive"] == 1; grown;)
                {
                    grown = false;
                    foreach (var g in Items("groups"))
                        if (inGroups.Contains((string?)g["parent_id"]) && inGroups.Add((string?)g["id"]))
                            grown = true;
                }
                return Keyed(Items("devices").Where(d => (pid == null || (string?)d["product_id"] == pid)
                    && (gid == null || inGroups.Contains((string?)d["group_id"]))
                    && (int?)d["secure"] == (int?)body["sid"]));
            });
        }

        // Api: every route under the application named in the URL; log-in under _portal takes portal users.
        JsonNode? Application(HttpContext ctx) =>
            Items("applications").FirstOrDefault(a => (string?)a["api_dir"] == (string?)ctx.Request.RouteValues["application"]);

        void Api(string route, bool authorized, Func<JsonObject, JsonNode?, JsonNode, IResult> handle) =>
            Post("/api/v3/app/{application}/" + route, authorized, (body, caller, ctx) =>
                Application(ctx) is JsonNode application ? handle(body, caller, application)
                    : Answer(404, "Application not found", http: 404));

        IResult Token(string token) => Results.Json(new JsonObject { ["token"] = token });
        Post("/api/v3/app/_portal/auth/login", false, (body, _, _) =>
            Login(CheckPassword(body, "username", "password", u => (bool?)u["portal"] == true), Token));
        Api("auth/login", false, (body, _, application) =>
            Login(CheckPassword(body, "username", "password",
                u => u["applications"]!.AsArray().Any(a => (string?)a == (string?)application["id"])), Token));

        Api("user/card", true, (body, caller, _) =>
        {
            var user = body["id"] == null ? caller : Find("users", (string?)body["id"]);
            if (user == null)
                return Answer(404, "User not found");
            return Answer(200, "OK", new JsonObject
            {
                ["user"] = new JsonObject
                {
                    ["id"] = (string?)user["id"], ["level"] = (int?)user["level"],
                    ["created"] = (string?)user["created"], ["modified"] = (string?)user["modified"]
                },
                ["device_list"] = new JsonArray(Owned(user).Select(d => (JsonNode)new JsonObject { ["device_id"] = (string?)d["id"] }).ToArray())
            });
        });

        Api("user/config", true, (body, caller, application) =>
        {
            var user = body["user_id"] != null ? Find("users", (string?)body["user_id"])
                : body["usr"] != null ? Items("users").FirstOrDefault(u => (string?)u["username"] == (string?)body["usr"])
                : caller;
            if (user == null)
                return Answer(404, "User not found");
            var owned = Owned(user).Select(d => (string?)d["id"]).ToList();
            var mqtt = data["mqtt"]!.DeepClone();
            mqtt["port"] = mqtt["port"]!.ToString();
            return Answer(200, "OK", new JsonObject
            {
                ["cred"] = user["mqtt"]!.DeepClone(),
                ["mqtt"] = mqtt,
                ["device"] = owned.Count == 0 ? null : new JsonObject { ["id"] = owned[0] },
                ["application"] = application.DeepClone(),
                ["user"] = new JsonObject { ["id"] = (string?)user["id"], ["pin"] = (string?)user["pin"], ["level"] = (int?)user["level"] },
                ["list"] = new JsonObject
                {
                    ["device"] = new JsonArray(owned.Select(id => (JsonNode)new JsonObject { ["id"] = id }).ToArray()),
                    ["unit"] = new JsonArray(Items("units").Where(u => owned.Contains((string?)u["device_id"])).Select(u => u.DeepClone()).ToArray())
                }
            });
        });

        Api("device/list", true, (body, caller, _) =>
            Keyed(Owned(caller!).Where(d => body["filter"] == null || (int?)d["status"] == (int?)body["filter"])));

        return app;
    }
}
