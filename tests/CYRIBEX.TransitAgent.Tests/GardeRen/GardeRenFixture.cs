/*
 * Starts the bank server on two free loopback ports and writes a JSON config that points the
 * adapter's plain and secured client URLs at them. It then builds the adapter's service provider
 * from that config and migrates the database before any request is made. The organisation is
 * created before the user because the auth token request names the organisation's client id, and
 * its reply yields the user hash that ReceiveAsync later resolves to a user id. Every helper opens
 * its own DI scope, so a unit of work is never shared between calls.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using GardeRenBank;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Tests.GardeRen;

/// <summary>
/// The bank stand-in on free ports, and the adapter's services as AdapterFactory registers them, on TRANSIT_TEST_DB;
/// an organisation (with its client certificate) and a user are made through the adapter's own request strategies.
/// </summary>
public sealed class GardeRenFixture : IAsyncLifetime
{
    /// <summary>
    /// A fresh temporary directory per fixture holds the bank's certificate file, the config file
    /// and the logs; DisposeAsync deletes it recursively.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("garderen").FullName;
    private WebApplication _bankApp = default!;

    public Bank Bank { get; private set; } = default!;
    public ServiceProvider Services { get; private set; } = default!;
    public string UserHash { get; private set; } = default!;
    /// <summary>
    /// Fixed when the fixture is constructed, so both the config URL and the tests can reach the
    /// bank's plain HTTP endpoint directly.
    /// </summary>
    public int BankPlainPort { get; } = FreePort();

    public async Task InitializeAsync()
    {
        var tlsPort = FreePort();
        _bankApp = BankServer.Build(new BankOptions
        {
            PlainPort = BankPlainPort, TlsPort = tlsPort, Certificate = Path.Combine(_dir, "bank.pfx"),
            RegistryInterval = TimeSpan.FromMinutes(10)
        });
        await _bankApp.StartAsync();
        Bank = _bankApp.Services.GetRequiredService<Bank>();

        var configPath = Path.Combine(_dir, "config.json");
        // The keys are serialized as a flat string map; the connection string comes from
        // TRANSIT_TEST_DB when set, otherwise from a local default.
        await File.WriteAllTextAsync(configPath, new Dictionary<string, string>
        {
            ["DB_CONNECTION_STRING"] = Environment.GetEnvironmentVariable("TRANSIT_TEST_DB")
                                       ?? "Host=127.0.0.1;Port=5432;Database=transit;Username=transit;Password=transit",
            ["LOG_DIR"] = _dir,
            ["CLIENT_SERVICE_URL"] = $"http://127.0.0.1:{BankPlainPort}",
            ["SECURED_CLIENT_SERVICE_URL"] = $"https://127.0.0.1:{tlsPort}",
            ["CLIENT_DISABLE_VALIDATION_SERVER_CERTIFICATE"] = "true",
            ["STATUS_REQUEST_PERIODS"] = "[0]",
            ["AUTO_REPEATED_STATUS_REQUEST_COUNT"] = "3"
        }.ToJsonString());
        // ConfigBase reads the file just written, so the write must finish first; the same
        // instance is registered as IConfigBase before AdapterFactory adds the other services.
        var config = new ConfigBase(configPath);
        var services = new ServiceCollection();
        services.AddSingleton<IConfigBase>(config);
        AdapterFactory.ConfigureServices(services, config);
        Services = services.BuildServiceProvider();

        using var scope = Services.CreateScope();
        // Migration runs in its own scope before any strategy touches the tables.
        await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().MigrateAsync();

        var clientId = "garderen-" + Guid.NewGuid();
        // The key and certificate are disposed at the end of InitializeAsync; only the exported
        // bytes are sent. The validity window starts a day back, so the certificate is already
        // valid when it is made.
        using var key = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=garderen-test", key, System.Security.Cryptography.HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        // The certificate is sent as a base64 PFX protected by the same password that travels
        // beside it.
        await RequestAsync(AdapterRequestType.OrganizationCredentialsCreateRequest, new OrganizationCredentialsUpsertRequestContent
        {
            Payload = JObject.FromObject(new
            {
                ClientId = clientId,
                Certificate = Convert.ToBase64String(certificate.Export(X509ContentType.Pfx, "p")),
                CertificatePassword = "p"
            })
        });
        // A random token with the new client id; the reply content is read as a
        // BrasaTroExchangeMessage only to take its UserHash.
        var auth = await RequestAsync(AdapterRequestType.AuthTokenRequest,
            new AdapterTokenRequestContent { Token = Guid.NewGuid().ToString(), OrganizationCredentialsId = clientId });
        UserHash = auth.Content.ToModel<BrasaTroExchangeMessage>().UserHash;
    }

    /// <summary>A request from the gateway, to the strategy that the adapter's request service would pick.</summary>
    public async Task<AdapterRequestContent> RequestAsync(AdapterRequestType type, object content)
    {
        using var scope = Services.CreateScope();
        // Single throws unless exactly one registered strategy has the requested type, so a
        // missing or duplicated registration fails the call.
        var strategy = scope.ServiceProvider.GetServices<IRequestProcessStrategy>().Single(s => s.Type == type);
        // The content is serialized with ToBlob, and the cast throws if a strategy returns
        // anything other than AdapterRequestContent.
        return (AdapterRequestContent)await strategy.ExecuteAsync(content.ToBlob());
    }

    /// <summary>A document as the gateway delivers it, kept for the dispatcher.</summary>
    public async Task<long> ReceiveAsync(BrasaTroMessageType type, object content, bool signed = false)
    {
        using var scope = Services.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        // DocumentNumber is the first 12 hex digits of a new GUID; `.Value` throws if the user
        // hash has no user. A signed document gets exactly one sign entry numbered 1, and an
        // unsigned one gets an empty list.
        var message = new RequestMessageEntity
        {
            DocumentNumber = Guid.NewGuid().ToString("N")[..12],
            MessageType = type,
            Content = content.ToBlob(),
            UserId = (await unitOfWork.UserRepository.GetUserIdAsync(UserHash))!.Value,
            Status = MessageStatus.ReceivedOnAdapter,
            Signs = signed ? new() { new RequestMessageSignEntity { Number = 1, CertificateSerialNumber = "01", Signature = "c2lnbmF0dXJl" } } : new()
        };
        await unitOfWork.RequestMessageRepository.AddAsync(message);
        await unitOfWork.SaveAsync();
        return message.Id;
    }

    /// <summary>
    /// Loads the message with its Response navigation included, in a fresh scope, so the read sees
    /// what the dispatcher's scopes saved.
    /// </summary>
    public async Task<RequestMessageEntity> MessageAsync(long id)
    {
        using var scope = Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().RequestMessageRepository
            .GetEntityAsync(m => m.Id == id, new[] { nameof(RequestMessageEntity.Response) });
    }

    /// <summary>
    /// The adapter services are disposed before the bank stops, and the temporary directory is
    /// removed last.
    /// </summary>
    public async Task DisposeAsync()
    {
        await Services.DisposeAsync();
        await _bankApp.StopAsync();
        await _bankApp.DisposeAsync();
        Directory.Delete(_dir, true);
    }

    private static int FreePort()
    {
        // Binding port 0 lets the OS pick a free loopback port; the listener is released on return
        // and only the number is kept.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
