/*
 * Checks, against a real PostgreSQL database, how adapter settings are split between config.json
 * and the database's config table, and how they come back on restart. Each database test returns
 * early when TRANSIT_TEST_DB is unset, then calls ResetAsync; this is why the class sits in the
 * non-parallel AdapterDb collection. ConfigurationServiceBase writes the settings and ConfigBase
 * reads the file. App.InitializeDatabaseAsync joins file and table at start. The last two tests
 * need no database at all.
 */
using CYRIBEX.TransitAgent.Adapter;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Services;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Adapter.Services.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Services.Grpc;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using static CYRIBEX.TransitAgent.Adapter.Configuration.DefaultConfigKeys;

namespace CYRIBEX.TransitAgent.Tests.Adapter;

[Collection("AdapterDb")]
public class ConfigTests
{
    [Fact]
    public async Task Settings_from_terminal_go_to_file_and_database_and_come_back_on_restart_with_secrets_encrypted()
    {
        if (AdapterTestDb.ConnectionString == null) return;
        await AdapterTestDb.ResetAsync();
        // The connection string is split into host, port, name, user and password so that the
        // piecewise edit below can be sent.
        var db = new NpgsqlConnectionStringBuilder(AdapterTestDb.ConnectionString);
        var path = AdapterTestDb.WriteConfig("""{"CONFIGURATION_PORT":"5201","GATEWAY_PORT":"5100"}""");
        // Adapter id 5 is the id the gRPC config request below asks for;
        // AdapterTestDb.CreateUnitOfWork is handed over as the last argument.
        var service = new ConfigurationServiceBase(5, "Тест", "Test", null, AdapterTestDb.CreateUnitOfWork);
        var config = new ConfigBase(path, service.EncryptedKeys);

        // The terminal edits the database connection in pieces.
        await service.UpdateConfigAsync(config, JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            [GRPC_PORT] = "5202", [PROXY_PASSWORD] = "p@ss", [DB_SERVER] = db.Host!, [DB_PORT] = db.Port.ToString(),
            [DB_NAME] = db.Database!, [DB_USER] = db.Username!, [DB_PASSWORD] = db.Password!
        }));
        var file = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))!;
        // Only these four keys stay in the file: the DB pieces are joined into
        // DB_CONNECTION_STRING, LOG_DIR is added, and GRPC_PORT and PROXY_PASSWORD go to the table
        // instead; Order() sorts the keys, so the expected array must be listed in sorted order.
        Assert.Equal(new[] { CONFIGURATION_PORT, DB_CONNECTION_STRING, GATEWAY_PORT, LOG_DIR }, file.Keys.Order());
        using (var unitOfWork = AdapterTestDb.CreateUnitOfWork(config))
        {
            Assert.Equal("5202", (await unitOfWork.ConfigRepository.GetEntityAsync(e => e.Key == GRPC_PORT))!.Value);
            // The proxy password is in the table, but not as the plain text that was sent.
            Assert.NotEqual("p@ss", (await unitOfWork.ConfigRepository.GetEntityAsync(e => e.Key == PROXY_PASSWORD))!.Value);
        }

        // "Encrypted" sent back for a secret keeps it; the settings page shows it as "Encrypted".
        await service.UpdateConfigAsync(config, new Dictionary<string, string>
        {
            [PROXY_PASSWORD] = ConfigBase.ENCRYPTED, [DB_PASSWORD] = ConfigBase.ENCRYPTED, [DB_NAME] = db.Database!
        });
        // The placeholder kept the earlier secret rather than overwriting it with the placeholder
        // word itself.
        Assert.Equal("p@ss", config[PROXY_PASSWORD]);
        // A real localizer factory with default options; NullLoggerFactory keeps it from logging.
        var localizerFactory = new ResourceManagerStringLocalizerFactory(Options.Create(new LocalizationOptions()), NullLoggerFactory.Instance);
        var grpc = new AdapterConfigurationGrpcService(config, service, new AppModeService(false), new LogFileService(config),
            new MonitoringServiceMock(service), localizerFactory);
        // The reply's Config is JSON grouped by section (PROXY, DATABASE), each with controls
        // holding a value; secrets read back as the placeholder, and other settings read back as
        // stored.
        var controls = JObject.Parse((await grpc.GetAdapterConfig(new AdapterConfigRequest { AdapterId = 5 }, new TestCallContext())).Config.ToStringUtf8());
        Assert.Equal(ConfigBase.ENCRYPTED, (string?)controls["PROXY"]!["controls"]![PROXY_PASSWORD]!["value"]);
        Assert.Equal(ConfigBase.ENCRYPTED, (string?)controls["DATABASE"]!["controls"]![DB_PASSWORD]!["value"]);
        Assert.Equal(db.Host, (string?)controls["DATABASE"]!["controls"]![DB_SERVER]!["value"]);

        // Next start: file plus database; the database password is stored encrypted in the file.
        var restarted = new ConfigBase(path, service.EncryptedKeys);
        Assert.True(await App.InitializeDatabaseAsync(restarted,
            new ApplicationServiceArgs { ConfigurationService = service, ConfigUnitOfWorkFactory = AdapterTestDb.CreateUnitOfWork }));
        Assert.Equal("5202", restarted[GRPC_PORT]);
        Assert.Equal("p@ss", restarted[PROXY_PASSWORD]);
        Assert.Contains("PasswordEncrypted=", File.ReadAllText(path));
        Assert.DoesNotContain("Password=" + db.Password, File.ReadAllText(path));
        // The file keeps the database password only in encrypted form, yet GetConnectionString
        // gives the plain one back.
        Assert.Equal(db.Password, new NpgsqlConnectionStringBuilder(restarted.GetConnectionString()).Password);
    }

    [Fact]
    public async Task Settings_of_the_file_beyond_the_file_keys_are_stored_at_first_start_and_the_table_keeps_its_own()
    {
        if (AdapterTestDb.ConnectionString == null) return;
        await AdapterTestDb.ResetAsync();
        // The file carries two keys that belong in the table, GRPC_PORT and CLIENT_SERVICE_URL,
        // while the table below already has its own CLIENT_SERVICE_URL (5211) against the file's
        // 5210.
        var path = AdapterTestDb.WriteConfig(JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            [CONFIGURATION_PORT] = "5201", [DB_CONNECTION_STRING] = AdapterTestDb.ConnectionString,
            [GRPC_PORT] = "5202", [CLIENT_SERVICE_URL] = "http://127.0.0.1:5210/"
        }));
        var config = new ConfigBase(path);
        using (var unitOfWork = AdapterTestDb.CreateUnitOfWork(config))
        {
            await unitOfWork.ConfigRepository.AddAsync(new ConfigPropertyEntity { Key = CLIENT_SERVICE_URL, Value = "http://127.0.0.1:5211/" });
            await unitOfWork.SaveAsync();
        }

        // This service gets no unit-of-work factory of its own; the factory reaches
        // InitializeDatabaseAsync through the args.
        var args = new ApplicationServiceArgs { ConfigurationService = new ConfigurationServiceBase(5, "Тест", "Test"), ConfigUnitOfWorkFactory = AdapterTestDb.CreateUnitOfWork };
        Assert.True(await App.InitializeDatabaseAsync(config, args));
        // The next start reads the rewritten file, which holds the file keys only.
        var restarted = new ConfigBase(path);
        // The first start rewrote the file to the file keys only, so GRPC_PORT now lives only in
        // the table.
        Assert.False(restarted.ContainsKey(GRPC_PORT));
        Assert.True(await App.InitializeDatabaseAsync(restarted, args));
        // GRPC_PORT moved from the file into the table at the first start; CLIENT_SERVICE_URL
        // keeps the table's 5211, not the file's 5210.
        Assert.Equal(("5202", "http://127.0.0.1:5211/"), (restarted[GRPC_PORT], restarted[CLIENT_SERVICE_URL]));
    }

    [Fact]
    public async Task Database_that_cannot_be_reached_keeps_the_adapter_in_configuration_mode()
    {
        // The test relies on nothing listening on port 1 of the loopback; Timeout=2 caps Npgsql's
        // connect wait at two seconds, so the failure comes fast, and no TRANSIT_TEST_DB is
        // needed.
        var config = new ConfigBase(AdapterTestDb.WriteConfig(
            """{"CONFIGURATION_PORT":"5201","DB_CONNECTION_STRING":"Host=127.0.0.1;Port=1;Database=x;Username=x;Password=x;Timeout=2"}"""));
        var service = new ConfigurationServiceBase(5, "Тест", "Test");
        // An unreachable database makes InitializeDatabaseAsync return false rather than throw.
        Assert.False(await App.InitializeDatabaseAsync(config,
            new ApplicationServiceArgs { ConfigurationService = service, ConfigUnitOfWorkFactory = AdapterTestDb.CreateUnitOfWork }));
    }

    [Fact]
    public void Restart_cancels_the_running_token_and_hands_out_a_new_one()
    {
        var service = new ConfigurationServiceBase(5, "Тест", "Test");
        // This token is taken before Restart, which must cancel it; the token taken afterwards
        // must be a new, live one.
        var running = service.GetToken();
        service.Restart();
        Assert.True(running.IsCancellationRequested);
        Assert.False(service.GetToken().IsCancellationRequested);
    }
}
