/*
 * Tests the adapter helpers: the bank HttpClient built from config, query-string extraction, the
 * zipped daily log, zip unpacking and connection-string password encryption. A fake proxy on a
 * loopback socket proves that the client really sends its request through the configured proxy.
 * Config writes a JSON file through AdapterTestDb.WriteConfig and loads it into a ConfigBase. The
 * log test takes its log directory from that same written file.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Adapter.Logger;
using CYRIBEX.TransitAgent.Adapter.Models;
using CYRIBEX.TransitAgent.Adapter.Services.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Services.Http;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CYRIBEX.TransitAgent.Tests.Adapter;

public class HelperTests
{
    /// <summary>
    /// Subclass that only makes the protected CreateDefaultHttpClient callable, so the tests get
    /// the client the bank adapters would build.
    /// </summary>
    private class BankClientFactory(IConfigBase config) : HttpClientFactoryBase(config)
    {
        public HttpClient Create() => CreateDefaultHttpClient();
    }

    /// <summary>
    /// The $$ raw string keeps the JSON's single braces literal and interpolates only
    /// {{proxyPort}}, which lets a test pass a non-numeric port as well.
    /// </summary>
    private static ConfigBase Config(string proxyPort) => new(AdapterTestDb.WriteConfig($$"""
        {"USE_PROXY":"true","PROXY_CREDENTIAL_TYPE":"Advanced","PROXY_HOST":"127.0.0.1","PROXY_PORT":"{{proxyPort}}",
         "PROXY_USER_NAME":"user","PROXY_PASSWORD":"secret","CLIENT_TIMEOUT_SEC":"7"}
        """));

    [Fact]
    public async Task Bank_http_client_goes_through_the_configured_proxy_with_its_timeout()
    {
        // Port 0 lets the OS pick a free port, and the next lines read the chosen one back for the
        // config.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        var port = ((IPEndPoint)proxy.LocalEndpoint).Port;
        // Acts as the proxy for exactly one connection: it keeps the first request line, answers a
        // fixed 200 with body "ok", and hands the line back for the assertion.
        var requestLine = Task.Run(async () =>
        {
            using var socket = await proxy.AcceptTcpClientAsync();
            var stream = socket.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var first = await reader.ReadLineAsync();
            // Skips header lines up to the blank line that ends them; a closed stream gives null,
            // which also ends the loop.
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"));
            return first;
        });

        // The .invalid host can never resolve, so an "ok" answer can only have come through the
        // loopback proxy.
        using var client = new BankClientFactory(Config(port.ToString())).Create();
        Assert.Equal(TimeSpan.FromSeconds(7), client.Timeout);
        Assert.Equal("ok", await client.GetStringAsync("http://bank.invalid/api/v1/payments?id=1"));
        // A request sent through an HTTP proxy carries the absolute URI in its request line; that
        // is what shows the proxy was used and not a direct connection.
        Assert.Equal("GET http://bank.invalid/api/v1/payments?id=1 HTTP/1.1", await requestLine);
        proxy.Stop();
    }

    [Fact]
    public void Proxy_port_that_is_not_a_number_is_refused()
    {
        // The port "abc" cannot be parsed, and Create throws ArgumentException.
        Assert.Throws<ArgumentException>(() => new BankClientFactory(Config("abc")).Create());
    }

    [Theory]
    [InlineData("https://bank/api?from=1&to=2", "from=1&to=2")]
    [InlineData("from=1", "from=1")]
    [InlineData(" ", "")]
    public void Query_string_is_the_text_after_the_question_mark(string url, string expected)
    {
        Assert.Equal(expected, QueryHelper.GetQueryString(url));
    }

    [Fact]
    public async Task Log_of_the_day_comes_as_a_zip_with_the_version_header()
    {
        var logDir = Path.GetDirectoryName(AdapterTestDb.WriteConfig("{}"))!;
        var config = new ConfigBase(AdapterTestDb.WriteConfig(
            Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string> { ["LOG_DIR"] = logDir })));
        // Disposing the logger before reading ends its writing, so the file holds the line when it
        // is zipped.
        var logger = new LoggerConfiguratorBase("Bank").Configure(config, isolated: true);
        logger.Information("sent {Count} documents", 3);
        ((IDisposable)logger).Dispose();

        var zip = new LogFileService(config).GetTodayLogZip();
        // Both names are built from today's date: for 5 March 2024 they would be log20240305.zip
        // and, inside it, log20240305.log.
        var day = DateTime.Today.ToString("yyyyMMdd");
        Assert.Equal($"log{day}.zip", zip.FileName);
        var files = await CompressHelper.UnpackZipAsync(zip.Blob);
        var text = Encoding.UTF8.GetString(Assert.Single(files, f => f.Key == $"log{day}.log").Value);
        // The first line of the log carries the version header, ahead of any logged message.
        Assert.Contains("Version: ", text.Split('\n')[0]);
        // The template renders {Count} as 3, and the configurator name "Bank" appears as the
        // bracketed prefix.
        Assert.Contains("[Bank] sent 3 documents", text);
    }

    [Fact]
    public async Task Zip_with_folder_entries_unpacks_to_its_files()
    {
        var zip = CompressHelper.CompressToZip(new[]
        {
            new SimpleFile { FileName = "in/" }, new SimpleFile { FileName = "out/" },
            new SimpleFile { FileName = "in/a.txt", Blob = "A"u8.ToArray() }
        });

        var files = await CompressHelper.UnpackZipAsync(zip);

        // Folder entries ("in/", "out/") are dropped, and the file is keyed by its name without
        // the folder path.
        Assert.Equal("A"u8.ToArray(), Assert.Single(files, f => f.Key == "a.txt").Value);
    }

    [Theory]
    [InlineData("Host=h;Password=p;Database=d")]
    [InlineData("Host=h;password=p;Database=d")]
    public void Connection_string_password_is_encrypted_whatever_the_case_of_its_key(string connectionString)
    {
        // The Password key is found whatever its case, and its value is replaced by a
        // PasswordEncrypted entry.
        var encrypted = ConfigEncryptHelper.EncryptConnectionString(connectionString);

        Assert.Contains("PasswordEncrypted=", encrypted);
        Assert.DoesNotContain("=p;", encrypted);
        // Decrypting and parsing with Npgsql's builder must give back the original "p", so the
        // round trip loses nothing.
        Assert.Equal("p", new Npgsql.NpgsqlConnectionStringBuilder(ConfigEncryptHelper.DecryptConnectionString(encrypted)).Password);
    }
}
