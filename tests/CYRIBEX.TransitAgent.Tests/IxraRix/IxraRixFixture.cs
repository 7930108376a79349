/*
 * Sets up one IxraRix adapter service provider per test class. It starts BankApp on a port the OS
 * picks, with three clients, drops the ixrarix schema, and writes a config that points the adapter
 * at that bank and the test database. It then registers services through AdapterFactory, migrates,
 * and seeds one credential row per sign-in case. Tests call RequestAsync to run a strategy chosen
 * by request type, and SignInAsync to chain the two sign-in requests. DisposeAsync releases the
 * provider before stopping the bank and the certificate store.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using CYRIBEX.TransitAgent.Tests.Adapter;
using CYRIBEX.TransitAgent.Tests.Security;
using IxraRixBank;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace CYRIBEX.TransitAgent.Tests.IxraRix;

/// <summary>
/// The adapter's services as AdapterFactory registers them, on a fresh "ixrarix" schema of TRANSIT_TEST_DB, against
/// the bank stand-in on a free port, with a GOST certificate in a CryptoPro stand-in store for server-side signing.
/// </summary>
public sealed class IxraRixFixture : IAsyncLifetime
{
    /// <summary>
    /// Each client id has both a bank client and a credential row. ClientId signs for itself,
    /// ServerClientId is signed server side with the store's certificate, and NoCertificateClientId
    /// is server side with a serial that no certificate in the store carries. Account is held by
    /// every bank client.
    /// </summary>
    public const string ClientId = "client-signing", ServerClientId = "server-signing", Account = "40702810000000001001",
        NoCertificateClientId = "no-certificate";

    private WebApplication _bank = null!;
    private CryptoProStore _store = null!;

    public ServiceProvider Services { get; private set; } = null!;
    public string CertificateSerial { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        _store = new CryptoProStore();
        // The serial of _store.Signer512 is written into the server-side credential, so that
        // sign-in can find the certificate by it.
        CertificateSerial = CryptoProStore.Serial(_store.Signer512);

        // All bank clients share the same organisation details and account; only the client id
        // differs.
        var bankClient = (string id) => new BankClient
        {
            ClientId = id, ClientSecret = "secret", Id = 1001, BriefName = "ООО Ромашка", Inn = "7701234567", Kpp = "770101001",
            Accounts = { new BankAccount { Number = Account, Bic = "044525000" } }
        };
        // Port 0 lets the OS choose a free port, and the actual address is read from _bank.Urls
        // once the app has started.
        _bank = BankApp.Build(["--Urls=http://127.0.0.1:0"],
            new BankOptions { Clients = { bankClient(ClientId), bankClient(ServerClientId), bankClient(NoCertificateClientId) } });
        await _bank.StartAsync();
        var bankUrl = _bank.Urls.First();

        var connectionString = AdapterTestDb.ConnectionString;
        await using (var connection = new NpgsqlConnection(connectionString))
        {
            await connection.OpenAsync();
            // Dropping the schema with CASCADE gives each fixture a clean set of tables, which the
            // migration below recreates.
            await new NpgsqlCommand("DROP SCHEMA IF EXISTS ixrarix CASCADE", connection).ExecuteNonQueryAsync();
        }

        // Both bank URLs point at the same app, so token calls and client calls reach one server.
        var config = new ConfigBase(AdapterTestDb.WriteConfig(new Dictionary<string, string>
        {
            ["DB_CONNECTION_STRING"] = connectionString!, ["CLIENT_SERVICE_URL"] = bankUrl, ["CLIENT_AUTH_SERVICE_URL"] = bankUrl
        }.ToJsonString()));
        var services = new ServiceCollection();
        services.AddSingleton<IConfigBase>(config);
        // Supplies the adapter's id, 4, and its titles through IConfigurationService for the
        // services AdapterFactory registers.
        services.AddSingleton<IConfigurationService>(new ConfigurationServiceBase(4, "ИксраРикс", "IxraRix"));
        AdapterFactory.ConfigureServices(services, config);
        Services = services.BuildServiceProvider();

        using var scope = Services.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        // Migration must run before seeding because the schema was just dropped.
        await unitOfWork.MigrateAsync();
        await unitOfWork.OrganizationCredentialsRepository.AddAsync(new OrganizationCredentialsEntity
        {
            ClientId = ClientId, ClientSecret = "secret", HeadClientId = "head", AuthMode = AuthMode.ClientSigning
        });
        await unitOfWork.OrganizationCredentialsRepository.AddAsync(new OrganizationCredentialsEntity
        {
            ClientId = ServerClientId, ClientSecret = "secret", CertificateSerialNumber = CertificateSerial,
            AuthMode = AuthMode.ServerSide
        });
        await unitOfWork.OrganizationCredentialsRepository.AddAsync(new OrganizationCredentialsEntity
        {
            ClientId = NoCertificateClientId, ClientSecret = "secret", CertificateSerialNumber = "01AB", AuthMode = AuthMode.ServerSide
        });
        // All three credential rows are committed by this single save.
        await unitOfWork.SaveAsync();
    }

    /// <summary>Runs a gateway request through the adapter's request strategy of its type.</summary>
    public async Task<IAdapterRequestContent> RequestAsync(AdapterRequestType type, object content)
    {
        using var scope = Services.CreateScope();
        // Each request runs in a new scope. The anonymous content object is serialized with
        // ToBlob, and GetStrategy picks the strategy registered for the type.
        return await scope.ServiceProvider.GetServices<IRequestProcessStrategy>().GetStrategy(type)
            .ExecuteAsync(content.ToBlob());
    }

    /// <summary>Signs in: a primary token, then the client's signature over it. Returns the user's hash.</summary>
    public async Task<string> SignInAsync()
    {
        // The primary token is read from the first reply and sent back with a base64 signature in
        // the second request.
        var primary = (await RequestAsync(AdapterRequestType.GetAapterPrimaryTokenRequest, new { ClientId }))
            .Content.ToModel<CYRIBEX.TransitAgent.Common.Contracts.Adapter.AdapterPrimaryTokenResponseContent>();
        var reply = await RequestAsync(AdapterRequestType.PrimaryTokenSignatureRequest,
            new { ClientId, primary.PrimaryToken, Signature = Convert.ToBase64String("client signature"u8.ToArray()) });
        // The user hash comes from the RalmebexExchangeMessage returned by the signature step.
        return reply.Content.ToModel<RalmebexExchangeMessage>().UserHash;
    }

    public async Task<UserEntity> UserAsync(string hash)
    {
        using var scope = Services.CreateScope();
        // The read is untracked, and Single throws if the hash matches no user or more than one.
        return (await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().UserRepository
            .GetEntitiesAsync(predicate: u => u.Hash == hash, asNoTracking: true)).Single();
    }

    public async Task DisposeAsync()
    {
        // The provider is disposed before the bank is stopped, so none of its services outlive the
        // server they call.
        await Services.DisposeAsync();
        await _bank.StopAsync();
        await _bank.DisposeAsync();
        _store.Dispose();
    }
}
