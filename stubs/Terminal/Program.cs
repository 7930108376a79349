// Stand-in for the accounting terminal, the gateway's caller: each command makes one gRPC call to the
// gateway (GATEWAY_PORT) and prints the reply. It talks HTTP/2 over TLS with the terminal's client
// certificate (config/certificate.pfx, made by stubs/certificates/make.sh) and accepts the gateway's
// certificate by the serial numbers in config/allowed_servers.txt.
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;

const string USAGE = """
    usage: Terminal [--address https://localhost:5100] [--config DIR] [--password transit] [--lang ru|en] COMMAND
      config                               gateway config: title, status, version, controls, templates, routes
      set-config JSON|@FILE                save the gateway config (the gateway restarts)
      ping | restart | version | metrics   gateway ping, restart, version, adapters' metrics
      log [FILE]                           today's gateway log (zip), saved to FILE or its own name
      adapter-config ID                    an adapter's config, as the gateway reports it in its routes
      set-adapter-config ID JSON|@FILE     save an adapter's config through the gateway
      remove-adapter ID                    drop an adapter's route and channel
      adapter-ping ID | adapter-restart ID ping or restart an adapter through the gateway
      adapter-log ID [FILE]                an adapter's log of the day (zip)
      send ID EXTERNAL_ID TEXT|@FILE       send a message to an adapter
      messages [LIMIT]                     messages waiting for the terminal
      confirm ID EXTERNAL_ID...            confirm received messages (they are deleted)
      request ID TYPE JSON|@FILE           forward a request to an adapter, print its response
      monitoring                           monitoring of the adapters and the gateway
    """;

var address = "https://localhost:5100";
var configDir = Path.Combine(AppContext.BaseDirectory, "config");
var password = "transit";
string? language = null;
var rest = new List<string>(args);
while (rest.Count > 1 && rest[0].StartsWith("--"))
{
    switch (rest[0])
    {
        case "--address": address = rest[1]; break;
        case "--config": configDir = rest[1]; break;
        case "--password": password = rest[1]; break;
        case "--lang": language = rest[1]; break;
        default: Console.Error.WriteLine(USAGE); return 2;
    }
    rest.RemoveRange(0, 2);
}
if (rest.Count == 0)
{
    Console.Error.WriteLine(USAGE);
    return 2;
}

var certificate = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(configDir, "certificate.pfx"), password);
var allowedServers = File.ReadAllLines(Path.Combine(configDir, "allowed_servers.txt"))
    .Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
var handler = new SocketsHttpHandler();
handler.SslOptions.ClientCertificates = new X509CertificateCollection { certificate };
handler.SslOptions.RemoteCertificateValidationCallback = (_, server, _, _) => server != null &&
    allowedServers.Contains(server.GetSerialNumberString(), StringComparer.OrdinalIgnoreCase);
using var channel = GrpcChannel.ForAddress(address, new GrpcChannelOptions { HttpHandler = handler });
var config = new GatewayConfigurationService.GatewayConfigurationServiceClient(channel);
var messages = new AdapterMessageService.AdapterMessageServiceClient(channel);
var requests = new AdapterRequestService.AdapterRequestServiceClient(channel);
var headers = new Metadata();
if (language != null)
{
    headers.Add("Accept-Language", language);
}

string Arg(int i) => rest.Count > i ? rest[i] : throw new ArgumentException($"argument {i} missing\n{USAGE}");
int Id(int i) => int.Parse(Arg(i));
// "@file" reads the file, anything else is the text itself.
byte[] Content(int i) => Arg(i).StartsWith('@') ? File.ReadAllBytes(Arg(i)[1..]) : Encoding.UTF8.GetBytes(Arg(i));
void SaveLog(LogResponse log, int i)
{
    var path = rest.Count > i ? rest[i] : log.FileName;
    File.WriteAllBytes(path, log.Blob.ToByteArray());
    Console.WriteLine($"log {log.FileName}: {log.Blob.Length} bytes saved to {path}");
}

try
{
    switch (rest[0])
    {
        case "config":
        {
            var reply = await config.GetGatewayConfigAsync(new Empty(), headers);
            Console.WriteLine($"title: {reply.Title}\nstatus: {reply.Status}\nversion: {reply.Version}");
            Console.WriteLine($"config: {reply.Config.ToStringUtf8()}");
            foreach (var template in reply.Templates)
                Console.WriteLine($"template {template.Title}: {template.Template.ToStringUtf8()}");
            foreach (var route in reply.Routes)
                Console.WriteLine($"route #{route.AdapterId} {route.Title}: status {route.Status}, version {route.Version}, {route.Templates.Count} templates");
            break;
        }
        case "set-config":
            await config.SetGatewayConfigAsync(new ConfigRequest { Config = ByteString.CopyFrom(Content(1)) }, headers);
            Console.WriteLine("saved");
            break;
        case "ping":
            Console.WriteLine($"status: {(await config.PingGatewayAsync(new Empty(), headers)).Status}");
            break;
        case "restart":
            await config.RestartGatewayAsync(new Empty(), headers);
            Console.WriteLine("restarting");
            break;
        case "log":
            SaveLog(await config.GetGatewayLogAsync(new Empty(), headers), 1);
            break;
        case "version":
            Console.WriteLine($"version: {(await config.GetGatewayVersionAsync(new Empty(), headers)).Version}");
            break;
        case "metrics":
            Console.WriteLine((await config.GetGatewayMetricsAsync(new Empty(), headers)).Metrics.ToStringUtf8());
            break;
        case "adapter-config":
        {
            var reply = await config.GetGatewayConfigAsync(new Empty(), headers);
            var route = reply.Routes.FirstOrDefault(r => r.AdapterId == Id(1))
                ?? throw new ArgumentException($"no route for adapter #{Id(1)}");
            Console.WriteLine($"adapter #{route.AdapterId} {route.Title}: status {route.Status}, version {route.Version}");
            Console.WriteLine($"config: {route.Config.ToStringUtf8()}");
            foreach (var template in route.Templates)
                Console.WriteLine($"template {template.Title}: {template.Template.ToStringUtf8()}");
            break;
        }
        case "set-adapter-config":
            await config.SetAdapterConfigAsync(new ConfigRequest { AdapterId = Id(1), Config = ByteString.CopyFrom(Content(2)) }, headers);
            Console.WriteLine("saved");
            break;
        case "remove-adapter":
            await config.RemoveAdapterConfigAsync(new AdapterConfigRequest { AdapterId = Id(1) }, headers);
            Console.WriteLine("removed");
            break;
        case "adapter-ping":
            Console.WriteLine($"status: {(await config.PingAdapterAsync(new PingAdapterRequest { AdapterId = Id(1) }, headers)).Status}");
            break;
        case "adapter-restart":
            await config.RestartAdapterAsync(new RestartAdapterRequest { AdapterId = Id(1) }, headers);
            Console.WriteLine("restarting");
            break;
        case "adapter-log":
            SaveLog(await config.GetAdapterLogAsync(new LogRequest { AdapterId = Id(1) }, headers), 2);
            break;
        case "send":
            await messages.SendMessageAsync(new Envelope { AdapterId = Id(1), ExternalId = Arg(2), Content = ByteString.CopyFrom(Content(3)) }, headers);
            Console.WriteLine("sent");
            break;
        case "messages":
        {
            var reply = await messages.GetMessagesAsync(new ResponsesRequest { Limit = rest.Count > 1 ? Id(1) : 100 }, headers);
            Console.WriteLine($"{reply.Envelopes.Count} messages");
            foreach (var envelope in reply.Envelopes)
                Console.WriteLine($"#{envelope.AdapterId} {envelope.ExternalId}: {envelope.Content.ToStringUtf8()}");
            break;
        }
        case "confirm":
        {
            var request = new RequestMessageConfirmations { AdapterId = Id(1) };
            request.ExternalIds.AddRange(rest.Skip(2));
            await messages.SendConfirmationsAsync(request, headers);
            Console.WriteLine("confirmed");
            break;
        }
        case "request":
        {
            var reply = await requests.SendRequestAsync(new AdapterRequest { AdapterId = Id(1), Type = int.Parse(Arg(2)), Content = ByteString.CopyFrom(Content(3)) }, headers);
            Console.WriteLine($"type: {reply.Type}\ncontent: {reply.Content.ToStringUtf8()}");
            break;
        }
        case "monitoring":
            Console.WriteLine((await requests.GetAdaptersMonitoringAsync(new Empty(), headers)).Blob.ToStringUtf8());
            break;
        default:
            Console.Error.WriteLine(USAGE);
            return 2;
    }
}
catch (RpcException e)
{
    Console.Error.WriteLine($"error: {e.StatusCode}: {e.Status.Detail}");
    return 1;
}

return 0;
