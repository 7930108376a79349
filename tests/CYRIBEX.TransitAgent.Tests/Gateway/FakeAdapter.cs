/*
 * Kestrel listens on one localhost port, over HTTP/2 with TLS and the given certificate, and hosts
 * three gRPC services that all receive the single FakeAdapter registered as a singleton. Envelopes
 * sent to it are queued in Received, unless their external id starts with FAILING_PREFIX, in which
 * case the call fails with Internal. Tests fill Pending to decide what GetMessages returns, and
 * confirmations remove entries from Pending and record their ids in Confirmed. The configuration
 * is kept in memory as a string map, and requests are echoed back with an "echo:" prefix.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Services.Monitoring;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Message;
using CYRIBEX.TransitAgent.Gateway.Services.Grpc.Request;

namespace CYRIBEX.TransitAgent.Tests.Gateway;

/// <summary>
/// A small in-test adapter as the gateway sees it: the adapter side of the configuration, message and request
/// services on one TLS port, keeping what the gateway sends in memory.
/// </summary>
public sealed class FakeAdapter : IAsyncDisposable
{
    public const string FAILING_PREFIX = "fail";

    /// <summary>
    /// Concurrent collections, because gRPC calls arrive on server threads while tests read the
    /// same state.
    /// </summary>
    public ConcurrentQueue<Envelope> Received { get; } = new();
    public ConcurrentDictionary<string, Envelope> Pending { get; } = new();
    public ConcurrentBag<string> Confirmed { get; } = new();
    /// <summary>
    /// Replaced as a whole by SetAdapterConfig and serialized to JSON by GetAdapterConfig.
    /// </summary>
    public Dictionary<string, string> Config { get; private set; } = new() { ["BANK_URL"] = "https://localhost:1" };
    /// <summary>
    /// A field rather than a property, so that Interlocked.Increment can take it by ref.
    /// </summary>
    public int Restarts;

    private WebApplication _app = null!;

    public static async Task<FakeAdapter> StartAsync(int port, X509Certificate2 certificate)
    {
        var fake = new FakeAdapter();
        var builder = WebApplication.CreateBuilder();
        // gRPC needs HTTP/2, and only HTTP/2 over TLS is offered on this endpoint.
        builder.WebHost.ConfigureKestrel(options => options.ListenLocalhost(port, listen =>
        {
            listen.Protocols = HttpProtocols.Http2;
            listen.UseHttps(certificate);
        }));
        builder.Services.AddGrpc();
        // The instance itself is registered, so each service's primary constructor receives this
        // same object; the services are mapped after Build and served once StartAsync returns.
        builder.Services.AddSingleton(fake);
        fake._app = builder.Build();
        fake._app.MapGrpcService<ConfigService>();
        fake._app.MapGrpcService<MessageService>();
        fake._app.MapGrpcService<RequestService>();
        await fake._app.StartAsync();
        return fake;
    }

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();

    private class ConfigService(FakeAdapter fake) : GatewayConfigurationService.GatewayConfigurationServiceBase
    {
        public override Task<AdapterConfigResponse> GetAdapterConfig(AdapterConfigRequest request, ServerCallContext context) =>
            Task.FromResult(new AdapterConfigResponse
            {
                AdapterId = request.AdapterId, Version = "9.9.9", Config = ByteString.CopyFromUtf8(JsonConvert.SerializeObject(fake.Config))
            });

        public override Task<Empty> SetAdapterConfig(ConfigRequest request, ServerCallContext context)
        {
            fake.Config = JsonConvert.DeserializeObject<Dictionary<string, string>>(request.Config.ToStringUtf8())!;
            return Task.FromResult(new Empty());
        }

        public override Task<PingResponse> PingAdapter(PingAdapterRequest request, ServerCallContext context) =>
            Task.FromResult(new PingResponse { Status = AdapterStatus.Run });

        public override Task<Empty> RestartAdapter(RestartAdapterRequest request, ServerCallContext context)
        {
            Interlocked.Increment(ref fake.Restarts);
            return Task.FromResult(new Empty());
        }

        public override Task<LogResponse> GetAdapterLog(LogRequest request, ServerCallContext context) =>
            Task.FromResult(new LogResponse { FileName = "adapter.zip", Blob = ByteString.CopyFromUtf8("zip") });

        public override Task<AdapterMetricsResponse> GetAdapterMetrics(AdapterMetricsRequest request, ServerCallContext context) =>
            Task.FromResult(new AdapterMetricsResponse
            {
                Metrics = ByteString.CopyFromUtf8(JsonConvert.SerializeObject(new[] { new HealthCheckMetricContract { Key = "BANK", Value = "ok" } }))
            });
    }

    private class MessageService(FakeAdapter fake) : AdapterMessageService.AdapterMessageServiceBase
    {
        public override Task<Empty> SendMessage(Envelope request, ServerCallContext context)
        {
            // Failing ids throw before anything is queued, so Received holds only the accepted
            // envelopes.
            if (request.ExternalId.StartsWith(FAILING_PREFIX))
            {
                throw new RpcException(new Status(StatusCode.Internal, "bank refused the document"));
            }

            fake.Received.Enqueue(request);
            return Task.FromResult(new Empty());
        }

        public override Task<ResponseMessageList> GetMessages(ResponsesRequest request, ServerCallContext context)
        {
            var list = new ResponseMessageList();
            // Returns at most Limit envelopes in dictionary order, and with a Limit of 0 it
            // returns none. Nothing is removed here; only SendConfirmations removes entries.
            list.Envelopes.AddRange(fake.Pending.Values.Take(request.Limit));
            return Task.FromResult(list);
        }

        public override Task<Empty> SendConfirmations(RequestMessageConfirmations request, ServerCallContext context)
        {
            // Ids that are not pending are still recorded in Confirmed, and repeated ids are
            // recorded once per confirmation.
            foreach (var id in request.ExternalIds)
            {
                fake.Pending.TryRemove(id, out _);
                fake.Confirmed.Add(id);
            }

            return Task.FromResult(new Empty());
        }
    }

    private class RequestService : AdapterRequestService.AdapterRequestServiceBase
    {
        /// <summary>
        /// Keeps the request type and returns "echo:" followed by the content read as UTF-8.
        /// </summary>
        public override Task<AdapterResponse> SendRequest(AdapterRequest request, ServerCallContext context) =>
            Task.FromResult(new AdapterResponse { Type = request.Type, Content = ByteString.CopyFromUtf8("echo:" + request.Content.ToStringUtf8()) });

        public override Task<MonitoringResponse> GetAdaptersMonitoring(Empty request, ServerCallContext context) =>
            Task.FromResult(new MonitoringResponse
            {
                Blob = ByteString.CopyFrom(new MonitoringInfoContract { MonitoringSource = "Fake", Version = "9.9.9" }.ToBlob())
            });
    }
}
