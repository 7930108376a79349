// Stand-in for the GardeRen bank's HTTP API server: host, ports, development certificate, the header checks
// every call meets (bearer token, Content-Digest, signature headers) and the endpoints the adapter 013 calls.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Server.Kestrel.Https;

namespace GardeRenBank;

public sealed class BankOptions
{
    public int PlainPort { get; set; } = 5410;
    public int TlsPort { get; set; } = 5411;
    public string Certificate { get; set; } = Path.Combine(AppContext.BaseDirectory, "garderen-bank.pfx");
    public TimeSpan RegistryInterval { get; set; } = TimeSpan.FromSeconds(10);

    public static BankOptions Parse(string[] args)
    {
        var o = new BankOptions();
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--plain-port": o.PlainPort = int.Parse(args[i + 1]); break;
                case "--tls-port": o.TlsPort = int.Parse(args[i + 1]); break;
                case "--certificate": o.Certificate = args[i + 1]; break;
                case "--registry-interval": o.RegistryInterval = TimeSpan.FromSeconds(double.Parse(args[i + 1])); break;
            }
        }
        return o;
    }
}

public static class BankServer
{
    private const string CertificatePassword = "transit";

    public static WebApplication Build(BankOptions options)
    {
        var builder = WebApplication.CreateSlimBuilder();
        var certificate = LoadOrCreateCertificate(options.Certificate);
        builder.WebHost.ConfigureKestrel(k =>
        {
            k.Listen(IPAddress.Loopback, options.PlainPort);
            k.Listen(IPAddress.Loopback, options.TlsPort, l => l.UseHttps(h =>
            {
                h.ServerCertificate = certificate;
                h.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
                h.AllowAnyClientCertificate();
            }));
        });
        builder.Services.AddSingleton(new Bank(options.RegistryInterval));
        var app = builder.Build();
        app.Use(CheckHeaders);
        Map(app, app.Services.GetRequiredService<Bank>());
        return app;
    }

    /// <summary>The bank's development certificate: loaded from the PFX, or made and saved there at first start.</summary>
    private static X509Certificate2 LoadOrCreateCertificate(string path)
    {
        if (File.Exists(path))
            return X509CertificateLoader.LoadPkcs12FromFile(path, CertificatePassword);

        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=garderen-bank", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
        var pfx = created.Export(X509ContentType.Pfx, CertificatePassword);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllBytes(path, pfx);
        return X509CertificateLoader.LoadPkcs12(pfx, CertificatePassword);
    }

    /// <summary>Every call needs a bearer token; a Content-Digest must match the body; X-Request-Id is echoed.</summary>
    private static async Task CheckHeaders(HttpContext context, Func<Task> next)
    {
        var request = context.Request;
        if (request.Headers.TryGetValue("X-Request-Id", out var requestId))
            context.Response.Headers["X-Request-Id"] = requestId;

        var authorization = request.Headers.Authorization.ToString();
        if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) || authorization.Length <= 7)
        {
            await Error(context, HttpStatusCode.Unauthorized, "Bearer token is required");
            return;
        }

        request.EnableBuffering();
        using var buffer = new MemoryStream();
        await request.Body.CopyToAsync(buffer);
        request.Body.Position = 0;
        var body = buffer.ToArray();
        context.Items["body"] = body;

        var digest = request.Headers["Content-Digest"].ToString();
        if (digest.Length > 0 && !Signatures.DigestMatches(digest, body))
        {
            await Error(context, HttpStatusCode.BadRequest, "Content-Digest does not match the request body");
            return;
        }

        await next();
    }

    internal static Task Error(HttpContext context, HttpStatusCode status, string message)
    {
        context.Response.StatusCode = (int)status;
        return context.Response.WriteAsJsonAsync(new JsonObject { ["message"] = message });
    }

    private static JsonNode? Body(HttpContext context)
    {
        var body = (byte[])context.Items["body"]!;
        try { return body.Length == 0 ? null : JsonNode.Parse(body); }
        catch (System.Text.Json.JsonException) { return null; }
    }

    private static IResult Reply(BankResult result) => result.Error is { } error
        ? Results.Json(new JsonObject { ["message"] = error }, statusCode: (int)result.Status)
        : result.Body is null ? Results.Ok() : Results.Json(result.Body, statusCode: (int)result.Status);

    private static void Map(WebApplication app, Bank bank)
    {
        IResult Signed(HttpContext c, Func<JsonNode?, BankResult> accept)
            => Signatures.Check(c.Request.Headers) is { } problem
                ? Reply(BankResult.Fail(HttpStatusCode.BadRequest, problem))
                : Reply(accept(Body(c)));

        string Token(HttpContext c) => c.Request.Headers.Authorization.ToString()[7..];

        app.MapPost("/api/internal/v1/mails/incoming", (HttpContext c) => Signed(c, b => bank.AcceptLetter(b)));
        app.MapPost("/api/v1/payment/ruble-transfer/pay", (HttpContext c) => Reply(bank.AcceptPayment(Body(c))));
        app.MapPost("/api/v1/payments-orders/payments-by-requisites/submit",
            (HttpContext c) => Signed(c, b => bank.AcceptRegistry(Token(c), b)));
        app.MapPost("/api/v1/salary/payment-registry/create-submit", (HttpContext c) => Reply(bank.AcceptPayroll(Body(c))));
        app.MapPost("/api/v1/payment/payment-registry/pay", (HttpContext c) => Reply(bank.AcceptPayrollPayment(Body(c))));
        app.MapPost("/api/v1/currency/order", (HttpContext c) => Reply(bank.AcceptDocument(DocumentKind.Rsts, Body(c))));
        app.MapPost("/api/v2/currency/foreign-exchange-transaction", (HttpContext c) => Reply(bank.AcceptDocument(DocumentKind.Svo, Body(c))));
        app.MapPost("/api/v2/openapi/reference", (HttpContext c) => Reply(bank.AcceptDocument(DocumentKind.Spd, Body(c))));
        app.MapPost("/api/v2/openapi/amendment", (HttpContext c) => Reply(bank.AcceptDocument(DocumentKind.SpdCorrection, Body(c))));
        app.MapGet("/api/v2/openapi/reference/status", (string? documentId) => Reply(bank.SpdStatus(documentId)));
        foreach (var kind in new[] { "registration", "amendment", "deregistration" })
            app.MapPost("/api/v1/currency/contracts/openapi/" + kind, (HttpContext c) => Reply(bank.AcceptContractApplication(kind, Body(c))));
        app.MapGet("/api/v2/currency/contracts/applications/openapi/status",
            (string? openApiApplicationId) => Reply(bank.ContractStatus(openApiApplicationId)));
    }
}
