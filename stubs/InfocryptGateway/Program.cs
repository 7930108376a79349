// Stand-in for the Infocrypt device gateway that 017's InfocryptService calls: POST <base>/vpnkeylocal/<sid>/ with a
// text/plain body "id=<command>&name=value...", answered "retcode=<code>&name=value..." (1 OK, 0 failed, 90 unknown
// session). Served commands: LOGIN (under sid0, gives sid2), then under sid2 GET_OBJ_LIST_ID, GET_OBJ_CERT_D_ID,
// INIT_SIGN_ID, SET_SIGN_DATA_ID, CALC_SIGN_ID, GET_SIGN_D_ID. Keys: Device.cs, under the data folder (setting "Data",
// default ./data beside the program). At start it writes <data>/sslgate.url ("URL=http://host:port/vpnkeylocal/<sid0>/"),
// the file through which the library finds the gateway.
// Start: dotnet run --project stubs/InfocryptGateway -- --urls http://127.0.0.1:5502 [--Data <folder>]
using System.Collections.Concurrent;
using System.Text;
using InfocryptGateway;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5502");
var dataDir = builder.Configuration["Data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
var device = new Device(dataDir);
device.CreateDefault();
var sid0File = Path.Combine(dataDir, "sid0");
if (!File.Exists(sid0File)) File.WriteAllText(sid0File, Guid.NewGuid().ToString("N"));
var sid0 = File.ReadAllText(sid0File).Trim();
var sessions = new ConcurrentDictionary<string, Session>();
var app = builder.Build();

app.Lifetime.ApplicationStarted.Register(() =>
{
    var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
    File.WriteAllText(Path.Combine(dataDir, "sslgate.url"), $"[InternetShortcut]\r\nURL={address}/vpnkeylocal/{sid0}/\r\n");
});

app.MapPost("/vpnkeylocal/{sid}/", async (string sid, HttpRequest request) =>
{
    var fields = Parse(await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync());
    var command = fields.GetValueOrDefault("id");
    if (sid == sid0)
    {
        if (command != "LOGIN") return Reply("90");
        if (!int.TryParse(fields.GetValueOrDefault("user"), out var user) || user is < 1 or > 5
            || !device.Login(user, fields.GetValueOrDefault("pin") ?? ""))
            return Reply("0");
        var session = new Session(user, fields["pin"]);
        sessions[session.Sid] = session;
        return Reply("1", ("sid2", session.Sid));
    }

    if (!sessions.TryGetValue(sid, out var s)) return Reply("90");
    lock (s)
    {
        switch (command)
        {
            case "GET_OBJ_LIST_ID":
                return Reply("1", ("data", fields.GetValueOrDefault("obj_type") == "0" ? string.Join(';', device.Objects(s.User)) : ""));
            case "GET_OBJ_CERT_D_ID":
                var objectId = fields.GetValueOrDefault("obj_id") ?? "";
                if (!device.Objects(s.User).Contains(objectId)) return Reply("0");
                return Reply("1", ("data", Convert.ToBase64String(device.Load(s.User, objectId, s.Pin).Certificate.GetEncoded()).TrimEnd('=')));
            case "INIT_SIGN_ID":
                s.Data.SetLength(0);
                s.Signature = null;
                return Reply("1");
            case "SET_SIGN_DATA_ID":
                var base64 = fields.GetValueOrDefault("data") ?? "";
                try
                {
                    s.Data.Write(Convert.FromBase64String(base64));
                }
                catch (FormatException)
                {
                    return Reply("0");
                }
                return Reply("1", ("data_length", s.Data.Length.ToString()), ("accepted_b64_length", base64.Length.ToString()));
            case "CALC_SIGN_ID":
                var signerId = fields.GetValueOrDefault("obj_id") ?? "";
                if (!device.Objects(s.User).Contains(signerId)) return Reply("0");
                var (key, cert) = device.Load(s.User, signerId, s.Pin);
                if (!cert.IsValidNow) return Reply("0");
                s.Signature = Device.Sign(s.Data.ToArray(), key, cert);
                return Reply("1");
            case "GET_SIGN_D_ID":
                return s.Signature == null ? Reply("0") : Reply("1", ("data", Convert.ToBase64String(s.Signature).TrimEnd('=')));
            default:
                return Reply("0");
        }
    }
});

app.Run();

// "name=value&..." split at the first '=' of each field, so Base64 padding in a value stays.
static Dictionary<string, string> Parse(string body) => body.Split('&', StringSplitOptions.RemoveEmptyEntries)
    .Select(field => field.Split('=', 2))
    .GroupBy(pair => pair[0].Trim())
    .ToDictionary(g => g.Key, g => g.Last().Length > 1 ? g.Last()[1].Trim() : "");

// Values never carry '&' or '=' (Base64 goes without its padding), as the device answers.
static IResult Reply(string retcode, params (string Name, string Value)[] fields) => Results.Text(
    string.Join('&', fields.Select(f => $"{f.Name}={f.Value}").Prepend($"retcode={retcode}")), "text/plain", Encoding.UTF8);

sealed class Session(int user, string pin)
{
    public string Sid { get; } = Guid.NewGuid().ToString("N");
    public int User { get; } = user;
    public string Pin { get; } = pin;
    public MemoryStream Data { get; } = new();
    public byte[]? Signature { get; set; }
}
