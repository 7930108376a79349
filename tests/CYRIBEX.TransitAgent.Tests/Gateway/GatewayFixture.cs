/*
 * Makes self-signed certificates for the gateway, the terminal and the adapter. It writes a
 * program directory for the gateway and for the adapter, each holding a PFX, the serial numbers of
 * its allowed clients and servers, and a config.json. The gateway database is migrated and its
 * routes, message and config tables are truncated before the host starts, so every run begins
 * empty. StartGatewayAsync builds and starts the host and is reused by RestartAsync with the same
 * config, certificates and configuration service. The fake adapter listens on its own port, and
 * the terminal channel presents the terminal certificate and trusts only the gateway's.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Adapter.Services.SSL;
using CYRIBEX.TransitAgent.Gateway.Database;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Gateway.Services;
using CYRIBEX.TransitAgent.Gateway.Services.Configuration;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;

namespace CYRIBEX.TransitAgent.Tests.Gateway;

/// <summary>
/// The gateway host as Program builds it, on the database of TRANSIT_TEST_DB (its tables emptied first), with
/// certificates made here; a terminal client and a fake adapter that registers itself with 002's client.
/// </summary>
public sealed class GatewayFixture : IAsyncLifetime
{
    public const int ADAPTER_ID = 3;

    private readonly string _dir = Directory.CreateTempSubdirectory("gateway-tests").FullName;
    /// <summary>
    /// There is no default, so constructing the fixture throws when the variable is unset.
    /// </summary>
    private readonly string _connectionString = Environment.GetEnvironmentVariable("TRANSIT_TEST_DB")
        ?? throw new InvalidOperationException("TRANSIT_TEST_DB is not set");
    private ApplicationServiceArgs _args = null!;
    private CertificateService _certificates = null!;
    private GrpcAdapterClientBase _adapterClient = null!;
    private GrpcChannel _terminal = null!;

    public GatewayConfigService ConfigurationService { get; } = new();
    public ConfigBase Config { get; private set; } = null!;
    public WebApplication Host { get; private set; } = null!;
    public FakeAdapter Adapter { get; private set; } = null!;
    public GatewayConfigurationService.GatewayConfigurationServiceClient Configuration { get; private set; } = null!;
    public AdapterMessageService.AdapterMessageServiceClient Messages { get; private set; } = null!;
    public AdapterRequestService.AdapterRequestServiceClient Requests { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        var (gateway, terminal, adapter) = (MakeCertificate("gateway"), MakeCertificate("terminal"), MakeCertificate("adapter"));
        // The ports are strings because they go straight into the config dictionaries.
        var (gatewayPort, adapterPort) = (FreePort(), FreePort());
        // The gateway accepts the terminal and the adapter as clients but trusts only the adapter
        // as a server; the adapter's config uses one port for both configuration and gRPC.
        var gatewayDir = WriteProgramDir("gateway", gateway, new[] { terminal, adapter }, new[] { adapter }, new()
        {
            ["GATEWAY_PORT"] = gatewayPort, ["DB_CONNECTION_STRING"] = _connectionString,
            ["LOG_DIR"] = Path.Combine(_dir, "logs"), ["REQUEST_MESSAGES_PERIOD_SEC"] = "1"
        });
        var adapterDir = WriteProgramDir("adapter", adapter, new[] { gateway }, new[] { gateway }, new()
        {
            ["CONFIGURATION_PORT"] = adapterPort, ["GRPC_PORT"] = adapterPort, ["GATEWAY_PORT"] = gatewayPort
        });

        await using (var context = new GatewayDbContext(_connectionString))
        {
            // Migration must come first, so the truncated tables exist.
            await context.Database.MigrateAsync();
            await context.Database.ExecuteSqlRawAsync(
                "TRUNCATE gateway.routes, gateway.inbox_messages, gateway.outbox_messages, gateway.config");
        }

        // ConfigBase gets the configuration service's EncryptedKeys along with the gateway's
        // config path.
        Config = new ConfigBase(Path.Combine(gatewayDir, "config.json"), ConfigurationService.EncryptedKeys);
        _certificates = new CertificateService(gatewayDir);
        _args = new ApplicationServiceArgs
        {
            ConfigurationService = ConfigurationService,
            ConfigUnitOfWorkFactory = c => new UnitOfWork(c.GetConnectionString())
        };
        await StartGatewayAsync();

        // The fake adapter starts on the port named in the adapter's config, and the client is
        // built from that same directory, so registration reaches the gateway with adapter id 3.
        Adapter = await FakeAdapter.StartAsync(int.Parse(adapterPort), adapter);
        _adapterClient = new GrpcAdapterClientBase(new CertificateService(adapterDir),
            new ConfigurationServiceBase(ADAPTER_ID, "Фейк", "Fake"), new AppModeService(false),
            new ConfigBase(Path.Combine(adapterDir, "config.json")));

        var handler = new SocketsHttpHandler();
        handler.SslOptions.ClientCertificates = new X509CertificateCollection { terminal };
        // The server is accepted only if its serial number equals the gateway certificate's; a
        // null certificate yields false.
        handler.SslOptions.RemoteCertificateValidationCallback = (_, server, _, _) =>
            server?.GetSerialNumberString() == gateway.GetSerialNumberString();
        _terminal = GrpcChannel.ForAddress("https://localhost:" + gatewayPort, new GrpcChannelOptions { HttpHandler = handler });
        Configuration = new GatewayConfigurationService.GatewayConfigurationServiceClient(_terminal);
        Messages = new AdapterMessageService.AdapterMessageServiceClient(_terminal);
        Requests = new AdapterRequestService.AdapterRequestServiceClient(_terminal);
    }

    /// <summary>
    /// The fake adapter announces itself to the gateway, as an adapter does at its start.
    /// </summary>
    public Task RegisterAdapterAsync() => _adapterClient.SendAdapterInfoToGatewayAsync();

    /// <summary>
    /// What Program's restart loop does after Restart(): the next host, with the settings and routes as they are.
    /// </summary>
    public async Task RestartAsync()
    {
        await Host.StopAsync();
        await Host.DisposeAsync();
        await StartGatewayAsync();
    }

    public GatewayDbContext Database() => new(_connectionString);

    /// <summary>
    /// Checks up to 200 times, 100 ms apart, then asserts one final check, about 20 seconds in all.
    /// For example, a condition that first holds on the third check returns after about 200 ms.
    /// </summary>
    public static async Task WaitUntilAsync(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 200 && !await condition(); i++)
        {
            await Task.Delay(100);
        }

        Assert.True(await condition(), "condition not met in 20 s");
    }

    public async Task DisposeAsync()
    {
        // The terminal channel and the adapter go first, then Restart on the configuration
        // service, then the host; the directory is deleted last.
        _terminal.Dispose();
        await Adapter.DisposeAsync();
        ConfigurationService.Restart();
        await Host.DisposeAsync();
        Directory.Delete(_dir, true);
    }

    private async Task StartGatewayAsync()
    {
        // When InitializeDatabaseAsync returns false, the host is built in configuration mode.
        var configurationMode = !await global::CYRIBEX.TransitAgent.Adapter.App.InitializeDatabaseAsync(Config, _args);
        Host = Program.Build(Config, _certificates, ConfigurationService, configurationMode);
        await Host.StartAsync();
    }

    private string WriteProgramDir(string name, X509Certificate2 certificate, X509Certificate2[] clients,
        X509Certificate2[] servers, Dictionary<string, string> config)
    {
        var dir = Directory.CreateDirectory(Path.Combine(_dir, name)).FullName;
        // The certificate is written as a password-protected PFX, and each allowed list holds one
        // serial number per line.
        File.WriteAllBytes(Path.Combine(dir, "certificate.pfx"), certificate.Export(X509ContentType.Pfx, "transit"));
        File.WriteAllLines(Path.Combine(dir, "allowed_clients.txt"), clients.Select(c => c.GetSerialNumberString()));
        File.WriteAllLines(Path.Combine(dir, "allowed_servers.txt"), servers.Select(c => c.GetSerialNumberString()));
        File.WriteAllText(Path.Combine(dir, "config.json"), JsonConvert.SerializeObject(config));
        return dir;
    }

    private static X509Certificate2 MakeCertificate(string name)
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest($"CN=transit-{name}", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        request.CertificateExtensions.Add(san.Build());
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        // The certificate is exported and reloaded, so the returned copy carries its private key
        // after the RSA key and the original certificate are disposed.
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx, "transit"), "transit");
    }

    private static string FreePort()
    {
        // The same free-port lookup as in the GardeRen fixture, returning the number as a string
        // for the config.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
    }
}
