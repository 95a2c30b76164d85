// Stand-in for the provider's web API, which cannot be had: answers ApiManager's and DataFetch's requests
// from data.json beside it; sign-ins, uploads and tickets live in memory. Needs the development certificate
// (dotnet dev-certs https --trust). Start: dotnet run --project stubs/ApiServer -- --urls https://localhost:5443
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!.AsObject();
var accounts = data["accounts"]!.AsArray().Select(a => a!.AsObject()).ToList();
var servers = data["servers"]!.AsArray();
var sessions = new ConcurrentDictionary<string, JsonObject>();
var uploads = new ConcurrentDictionary<string, byte[]>();
var tickets = new ConcurrentDictionary<int, JsonNode>();
int lastTicket = 0, lastPeer = 0;

IResult Error(int status, string message) => Results.Json(new { Message = message }, statusCode: status);
string NewToken(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
JsonObject? SignedIn(HttpRequest r) =>
    r.Headers.Authorization.ToString() is var h && h.StartsWith("Bearer ") && sessions.TryGetValue(h[7..], out var a) ? a : null;
async Task<JsonNode?> Body(HttpRequest r)
{
    try { return await JsonNode.ParseAsync(r.Body); } catch { return null; }
}

app.MapGet("/api/ping", () => Results.Ok());
app.MapGet("/api/hosts", (HttpContext c) => Results.Json(new[] { "localhost:" + c.Connection.LocalPort }));

app.MapPost("/api/login", async (HttpRequest r) =>
{
    var b = await Body(r);
    var a = accounts.FirstOrDefault(a => string.Equals((string?)a["email"], (string?)b?["email"], StringComparison.OrdinalIgnoreCase));
    if (a == null || (string?)a["password"] != (string?)b?["password"]) return Error(401, "Wrong e-mail or password.");
    var token = NewToken(24);
    sessions[token] = a;
    return Results.Json(new { password_token = token, public_token = NewToken(16) });
});

app.MapGet("/api/profile", (HttpRequest r) =>
{
    if (SignedIn(r) is not { } a) return Error(401, "Not signed in.");
    var p = a["profile"]!.DeepClone();
    p["email"] = (string?)a["email"];
    return Results.Json(p);
});

app.MapGet("/api/services", (HttpRequest r) => SignedIn(r) is { } a
    ? Results.Json(new JsonObject { ["Result"] = "success", ["Data"] = a["services"]!.DeepClone() })
    : Error(401, "Not signed in."));

app.MapGet("/api/products", () => Results.Json(data["products"]));

app.MapGet("/api/servers", (HttpRequest r, int? page) =>
{
    int per = (int)data["perPage"]!, count = Math.Max(1, (servers.Count + per - 1) / per), p = page ?? 1;
    if (p < 1 || p > count) return Error(404, "No such page.");
    JsonObject Link(int n) => new() { ["href"] = $"{r.Scheme}://{r.Host}/api/servers?page={n}" };
    var links = new JsonObject { ["self"] = Link(p), ["first"] = Link(1), ["last"] = Link(count) };
    if (p > 1) links["prev"] = Link(p - 1);
    if (p < count) links["next"] = Link(p + 1);
    return Results.Json(new JsonObject
    {
        ["totalCount"] = servers.Count, ["pageCount"] = count, ["currentPage"] = p, ["perPage"] = per, ["result"] = "success",
        ["data"] = new JsonArray(servers.Skip((p - 1) * per).Take(per).Select(s => s!.DeepClone()).ToArray()),
        ["links"] = links
    });
});

app.MapGet("/api/openvpn-configs", () => Results.Json(data["openvpnConfigs"]));
app.MapGet("/api/translations", () => Results.Json(data["translations"]));

app.MapPost("/api/password", async (HttpRequest r) =>
{
    if (SignedIn(r) is not { } a) return Error(401, "Not signed in.");
    var b = await Body(r);
    string? current = (string?)b?["current_password"], next = (string?)b?["new_password"];
    if (current != (string?)a["password"]) return Error(403, "The current password is wrong.");
    if (next == null || next.Length < 6 || next.Length > 32 || next.Contains(' '))
        return Error(422, "The new password must have 6 to 32 characters and no spaces.");
    a["password"] = next;
    return Results.Ok();
});

app.MapGet("/what-is-my-ip", (HttpContext c) =>
{
    var l = data["location"]!.DeepClone();
    var ip = c.Connection.RemoteIpAddress;
    l["ipAddress"] = (ip != null && ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip)?.ToString();
    return Results.Json(l);
});

app.MapPost("/api/wireguard/peers", async (HttpRequest r) =>
{
    if (SignedIn(r) is not { } a) return Error(401, "Not signed in.");
    var id = (await Body(r))?["server_id"]?.ToString();
    if (!servers.Any(s => s!["id"]!.ToString() == id)) return Error(404, "Unknown server.");
    int n = Interlocked.Increment(ref lastPeer) % 250 + 2;
    return Results.Json(new
    {
        username = (string?)a["services"]![0]!["Username"], private_key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
        public_key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)), manual_config = "", server_id = id,
        config_label = "peer-" + n, time_terminated = "", local_ip = (string?)data["wgAddressPrefix"] + n + "/32"
    });
});

app.MapGet("/api/version", () => Results.Json(new { version = (string?)data["version"] }));
app.MapGet("/api/release-notes", (string? version) => data["releaseNotes"]![version ?? ""] is { } notes
    ? Results.Text((string)notes!) : Error(404, "No release notes for this version."));
app.MapGet("/api/download", () => Results.File(Encoding.UTF8.GetBytes($"ValraTo {data["version"]} installer (stand-in)\n"),
    "application/octet-stream", "ValraToSetup.exe"));

app.MapPost("/api/v2/uploads.json", async (HttpRequest r, string? filename) =>
{
    if (string.IsNullOrEmpty(filename)) return Error(400, "A file name is needed.");
    using var ms = new MemoryStream();
    await r.Body.CopyToAsync(ms);
    var token = NewToken(12);
    uploads[token] = ms.ToArray();
    app.Logger.LogInformation("Upload {Name} ({Size} bytes) -> {Token}", filename, ms.Length, token);
    return Results.Json(new { upload = new { token } }, statusCode: 201);
});

app.MapPost("/api/v2/requests.json", async (HttpRequest r) =>
{
    var req = (await Body(r))?["request"];
    if (req?["comment"]?["body"] == null) return Error(400, "A request with a comment is needed.");
    foreach (var t in req["comment"]!["uploads"]?.AsArray() ?? new JsonArray())
        if (!uploads.ContainsKey(t?.ToString() ?? "")) return Error(422, "Unknown upload token: " + t);
    int id = Interlocked.Increment(ref lastTicket);
    tickets[id] = req;
    app.Logger.LogInformation("Ticket {Id} from {Email}: {Subject}", id, (string?)req["requester"]?["email"], (string?)req["subject"]);
    return Results.Json(new { request = new { id } }, statusCode: 201);
});

app.Run();
