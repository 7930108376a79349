// Stand-in for the Bifit Signer REST service that 017's BifitSigner client (Rest/Signer, Rest/Session) calls:
// POST <base>/v1/<call> with {"sessionId", "params"} and header Origin, answered {"result": ...} or
// {"error": {"code", "message"}}. Keystores and keys come from files (Keystores.cs) under the data folder
// (setting "Data", default ./data beside the program); signatures are real CMS (BouncyCastle).
// Start: dotnet run --project stubs/BifitSigner -- --urls http://127.0.0.1:5501 [--Data <folder>]
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using BifitSigner;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5501");
var dataDir = builder.Configuration["Data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
Keystores.CreateDefault(dataDir);
var sessions = new ConcurrentDictionary<string, Session>();
var app = builder.Build();
var v1 = app.MapGroup("/v1");

v1.MapPost("/session/open", async (HttpContext http) =>
{
    if (http.Request.Headers.Origin.Count == 0) return Failure(1, "Origin header is required");
    using var body = await JsonDocument.ParseAsync(http.Request.Body);
    var root = Path.GetFileName(Param(body.RootElement, "root") ?? "api");
    var session = new Session(Path.Combine(dataDir, root));
    sessions[session.Id] = session;
    return Results.Json(new { result = session.Id });
});
Map("/session/close", (s, _) => { sessions.TryRemove(s.Id, out var _); return new { }; });
Map("/session/timestamp/set", (s, p) => { s.Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(Param(p, "timestamp")!)).UtcDateTime; return new { }; });
Map("/keystores/list", (s, p) =>
{
    var dir = Path.Combine(s.Root, Param(p, "type") ?? "1");
    return Directory.Exists(dir)
        ? Directory.GetDirectories(dir).Select(d => new { id = Path.GetFileName(d), type = int.Parse(Param(p, "type") ?? "1") }).ToArray()
        : Array.Empty<object>();
});
Map("/keystores/current/set", (s, p) =>
{
    var id = Param(p, "id") ?? throw new SignerError(1, "id is required");
    var dir = Path.Combine(s.Root, Param(p, "type") ?? "1", Path.GetFileName(id));
    if (!Directory.Exists(dir))
    {
        if (Param(p, "createNewStore") != "True") throw new SignerError(3, $"Keystore {id} not found");
        Directory.CreateDirectory(dir);
    }
    s.Keystore = dir;
    s.KeystoreOpen = !File.Exists(Path.Combine(dir, "pin"));
    s.KeyAlias = null;
    s.Key = null;
    return new { id, type = int.Parse(Param(p, "type") ?? "1") };
});
Map("/keystore/login", (s, p) =>
{
    var pinFile = Path.Combine(Keystore(s), "pin");
    if (File.Exists(pinFile) && File.ReadAllText(pinFile).Trim() != Param(p, "pinCode"))
        throw new SignerError(4, "Wrong keystore PIN");
    s.KeystoreOpen = true;
    return new { };
});
Map("/certificates/list", (s, _) => Directory.GetFiles(Keystore(s), "*.cer").Select(path =>
{
    var cert = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(path));
    return new
    {
        certId = Path.GetFileNameWithoutExtension(path),
        certificateProperties = Keystores.Properties(cert),
        x509 = Convert.ToBase64String(cert.GetEncoded())
    };
}).ToArray());
Map("/keys/list", (s, _) => Directory.GetFiles(Keystore(s), "*.pfx").Select(path => KeyInfo(s, Path.GetFileNameWithoutExtension(path))).ToArray());
Map("/certificate/key/set", (s, p) =>
{
    var certId = Path.GetFileName(Param(p, "certId") ?? "");
    if (!File.Exists(Path.Combine(Keystore(s), certId + ".cer"))) throw new SignerError(5, $"Certificate {certId} not found");
    return SetKey(s, certId);
});
Map("/keys/current/set", (s, p) => SetKey(s, Path.GetFileName(Param(p, "keyAlias") ?? "")));
Map("/key/login", (s, p) =>
{
    if (s.KeyAlias == null) throw new SignerError(5, "No current key");
    try
    {
        s.Key = Keystores.LoadKey(Path.Combine(Keystore(s), s.KeyAlias + ".pfx"), Param(p, "password") ?? "");
    }
    catch (IOException)
    {
        throw new SignerError(6, "Wrong key password");
    }
    return new { };
});
Map("/key/sign", (s, p) =>
{
    if (!s.KeystoreOpen) throw new SignerError(4, "Keystore login required");
    var (key, cert) = s.Key ?? throw new SignerError(6, "Key login required");
    // This stub refuses computeDigest=false with error 1, although the client's SignParams model
    // sends that flag for the service to act on. A client that hashes the data itself and sends
    // only the digest therefore fails here; the stub serves only whole data, which it hashes
    // itself while signing.
    if (Param(p, "computeDigest") == "False") throw new SignerError(1, "Only computeDigest=true is served");
    if (!cert.IsValid(s.Timestamp ?? DateTime.UtcNow)) throw new SignerError(8, "The key certificate is not valid at the signing time");
    return Convert.ToBase64String(Keystores.Sign(Decode(Param(p, "dataToSign"), Param(p, "format")), key, cert));
});
Map("/pkcs7/parse", (s, p) =>
{
    byte[]? content;
    List<X509Certificate> signers;
    try
    {
        (content, signers) = Keystores.Verify(Convert.FromBase64String(Param(p, "cmsSign") ?? ""));
    }
    catch (Exception e) when (e is CmsException or FormatException or IOException or ArgumentException)
    {
        throw new SignerError(7, "Signature is not valid: " + e.Message);
    }
    return new
    {
        content = content == null ? null : Encode(content, Param(p, "format")),
        signerInfos = signers.Select(c => new { x509 = Convert.ToBase64String(c.GetEncoded()) }).ToArray()
    };
});
Map("/certificate/parse", (_, p) =>
{
    try
    {
        return Keystores.Properties(new X509CertificateParser().ReadCertificate(Convert.FromBase64String(Param(p, "x509") ?? "")));
    }
    catch (Exception e) when (e is FormatException or IOException or ArgumentException or NullReferenceException)
    {
        throw new SignerError(1, "Not a certificate: " + e.Message);
    }
});

app.Run();

// One session call: Origin header, known session, then the handler; a SignerError becomes {"error"}.
void Map(string path, Func<Session, JsonElement, object> handler) => v1.MapPost(path, async (HttpContext http) =>
{
    if (http.Request.Headers.Origin.Count == 0) return Failure(1, "Origin header is required");
    using var body = await JsonDocument.ParseAsync(http.Request.Body);
    var id = Param(body.RootElement, "sessionId");
    if (id == null || !sessions.TryGetValue(id, out var session)) return Failure(2, "Session not found");
    var parameters = body.RootElement.TryGetProperty("params", out var p) ? p : default;
    try
    {
        lock (session) return Results.Json(new { result = handler(session, parameters) });
    }
    catch (SignerError e)
    {
        return Failure(e.Code, e.Message);
    }
});

static IResult Failure(int code, string message) => Results.Json(new { error = new { code, message } });

// A parameter as text, its name matched without regard to case.
static string? Param(JsonElement element, string name)
{
    if (element.ValueKind != JsonValueKind.Object) return null;
    foreach (var property in element.EnumerateObject())
        if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
            return property.Value.ValueKind switch
            {
                JsonValueKind.String => property.Value.GetString(),
                JsonValueKind.True => "True",
                JsonValueKind.False => "False",
                JsonValueKind.Null => null,
                _ => property.Value.GetRawText()
            };
    return null;
}

// Signed data travel in the request's "format": hex or base64.
static byte[] Decode(string? data, string? format)
{
    try
    {
        return string.Equals(format, "hex", StringComparison.OrdinalIgnoreCase)
            ? Convert.FromHexString(data ?? "")
            : Convert.FromBase64String(data ?? "");
    }
    catch (FormatException)
    {
        throw new SignerError(1, $"dataToSign is not {format}");
    }
}

static string Encode(byte[] data, string? format) => string.Equals(format, "hex", StringComparison.OrdinalIgnoreCase)
    ? Convert.ToHexString(data)
    : Convert.ToBase64String(data);

static string Keystore(Session s) => s.Keystore ?? throw new SignerError(3, "No current keystore");

static object KeyInfo(Session s, string alias)
{
    var certFile = Path.Combine(Keystore(s), alias + ".cer");
    var cert = File.Exists(certFile) ? new X509CertificateParser().ReadCertificate(File.ReadAllBytes(certFile)) : null;
    return new
    {
        keyAlias = alias,
        hasPassword = TryOpen(Path.Combine(Keystore(s), alias + ".pfx")) == null,
        externalKeyId = cert == null ? null : Convert.ToHexString(Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA1", cert.GetEncoded())),
        algName = cert == null ? null : Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(cert.SubjectPublicKeyInfo) switch
        {
            Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters => "RSA",
            Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters { Parameters: Org.BouncyCastle.Crypto.Parameters.ECGost3410Parameters } => "GOST3410-2012",
            _ => cert.SubjectPublicKeyInfo.Algorithm.Algorithm.Id
        }
    };
}

static object SetKey(Session s, string alias)
{
    var path = Path.Combine(Keystore(s), alias + ".pfx");
    if (!File.Exists(path)) throw new SignerError(5, $"Key {alias} not found");
    s.KeyAlias = alias;
    s.Key = TryOpen(path);
    return KeyInfo(s, alias);
}

static (AsymmetricKeyParameter, X509Certificate)? TryOpen(string path)
{
    try
    {
        return Keystores.LoadKey(path, "");
    }
    catch (IOException)
    {
        return null;
    }
}

sealed class Session(string root)
{
    public string Id { get; } = Guid.NewGuid().ToString("N");
    public string Root { get; } = root;
    public string? Keystore { get; set; }
    public bool KeystoreOpen { get; set; }
    public string? KeyAlias { get; set; }
    public (AsymmetricKeyParameter Key, X509Certificate Certificate)? Key { get; set; }
    public DateTime? Timestamp { get; set; }
}

sealed class SignerError(int code, string message) : Exception(message)
{
    public int Code { get; } = code;
}
