// Stand-in for the local CYRIBEXCrypto signing agent that 017's CYRIBEXCryptoService calls over HTTPS:
// GET /api/gate gives the agent's port; then under /api/csp: GET profiles, POST open (session for a profile),
// POST head (the profile's certificate), POST sign (CMS, detached or not, co-signing an earlier signature).
// Every answer is {"status": 200, "content": ...} or {"status": <code>, "content": {"code", "message"}}.
// Profiles and keys: Profiles.cs, under the data folder (setting "Data", default ./data beside the program).
// HTTPS with its own certificate <data>/agent.pfx (made at first start); the client must trust <data>/agent.crt,
// which "--Trust true" does for the current user (adds it to the user's Root store).
// Start: dotnet run --project stubs/CyribexCryptoAgent -- --urls https://127.0.0.1:5503 [--Data <folder>] [--Trust true]
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using CyribexCryptoAgent;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509.Extension;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("https://127.0.0.1:5503");
var dataDir = builder.Configuration["Data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
var profiles = new Profiles(dataDir);
profiles.CreateDefault();
var httpsCertificate = profiles.HttpsCertificate();
if (builder.Configuration.GetValue<bool>("Trust"))
{
    using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
    root.Open(OpenFlags.ReadWrite);
    root.Add(X509CertificateLoader.LoadCertificate(httpsCertificate.RawData));
}
builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = httpsCertificate));
var sessions = new ConcurrentDictionary<string, (string Type, string Profile)>();
var app = builder.Build();

app.MapGet("/api/gate", (HttpContext http) => Ok(http.Connection.LocalPort));

app.MapGet("/api/csp/profiles", () => Ok(new { rsa = profiles.List("rsa"), gost = profiles.List("gost") }));

app.MapPost("/api/csp/open", (OpenRequest request) =>
{
    var type = request.Type?.ToLowerInvariant() ?? "";
    if (!Profiles.Types.Contains(type)) return Error(400, "BAD_TYPE", $"Unknown cryptography type {request.Type}");
    if (!profiles.List(type).Contains(request.Profile)) return Error(404, "PROFILE_NOT_FOUND", $"No {request.Type} profile {request.Profile}");
    var id = request.Id != null && sessions.TryGetValue(request.Id, out var s) && s == (type, request.Profile!)
        ? request.Id
        : Guid.NewGuid().ToString("N");
    sessions[id] = (type, request.Profile!);
    return Ok(new { id, type = request.Type, profile = request.Profile });
});

app.MapPost("/api/csp/head", (HeadRequest request) =>
{
    if (request.Id == null || !sessions.TryGetValue(request.Id, out var s)) return Error(404, "SESSION_NOT_FOUND", "No such session");
    var cert = profiles.Load(s.Type, s.Profile).Certificate;
    return Ok(new
    {
        keyId = Convert.ToHexString(X509ExtensionUtilities.CreateSubjectKeyIdentifier(cert.GetPublicKey()).GetKeyIdentifier()),
        serialNumber = cert.SerialNumber.ToString(16).ToUpperInvariant(),
        issuer = Party(cert.IssuerDN),
        subject = Party(cert.SubjectDN),
        extendedKeyUsages = cert.GetExtendedKeyUsage()?.Select(oid => oid.Id).ToArray() ?? Array.Empty<string>()
    });
});

app.MapPost("/api/csp/sign", (SignRequest request) =>
{
    if (request.Id == null || !sessions.TryGetValue(request.Id, out var s)) return Error(404, "SESSION_NOT_FOUND", "No such session");
    if (request.Data?.Content == null) return Error(400, "NO_DATA", "data is required");
    if (request.Data.Encoding != "base64" || request.Signature is { Encoding: not "base64" })
        return Error(400, "BAD_ENCODING", "Only base64 content is served");
    var (key, cert) = profiles.Load(s.Type, s.Profile);
    if (!cert.IsValidNow) return Error(403, "CERTIFICATE_NOT_VALID", "The profile's certificate is not valid now");
    var options = request.Options ?? new SignOptions(false, false, false, false);
    try
    {
        var cms = Profiles.Sign(Convert.FromBase64String(request.Data.Content),
            request.Signature?.Content is { } earlier ? Convert.FromBase64String(earlier) : null,
            key, cert, options.Detached, options.SendCertificate || options.SendChain);
        return Ok(new { content = Convert.ToBase64String(cms), encoding = "base64" });
    }
    catch (Exception e) when (e is FormatException or Org.BouncyCastle.Cms.CmsException or IOException or ArgumentException)
    {
        return Error(400, "BAD_INPUT", e.Message);
    }
});

app.Run();

static IResult Ok(object content) => Results.Json(new { status = 200, content });

static IResult Error(int status, string code, string message) =>
    Results.Json(new { status, content = new { code, message } }, statusCode: status);

static object Party(X509Name name) => new
{
    organization = name.GetValueList(X509Name.O).FirstOrDefault(),
    surname = name.GetValueList(X509Name.Surname).FirstOrDefault()
};

record OpenRequest(string? Type, string? Id, string? Profile);
record HeadRequest(string? Id);
record Blob(string? Content, string? Encoding);
record SignOptions(bool Pkcs7, bool Detached, bool SendCertificate, bool SendChain);
record SignRequest(string? Id, Blob? Data, Blob? Signature, SignOptions? Options);
