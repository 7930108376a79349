/*
 * Subclasses build an HttpRequestMessage and hand it to ExecuteAsync with the request message
 * entity, if there is one. ExecuteAsync sends the request through the factory's client and logs
 * start and finish under a fresh guid with the elapsed time. It then reads the body, builds an
 * event from the request and response, and attaches that event to the entity before deciding
 * whether to throw. ExecuteAsync relies on the factory being set, which only the constructor that
 * takes it does.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;
using Serilog;
using System.Diagnostics;
using System.Net;
using IHttpClientFactory = CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories.Interface.IHttpClientFactory;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client;

/// <summary>
/// Sends a request to the bank, logs it, records it as a request event of the request message, and throws
/// HttpResponseException for an error status or 202.
/// </summary>
public abstract class BaseHttpClient
{
    protected readonly ILogger _log = Log.ForContext<BaseHttpClient>();

    private readonly IHttpClientFactory? _httpClientFactory;

    protected BaseHttpClient()
    {
    }

    protected BaseHttpClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
    }

    protected virtual async Task<byte[]> ExecuteAsync(
        HttpRequestMessage request,
        RequestMessageEntity? requestEntity,
        bool disableLogResponse = false,
        CancellationToken cancellationToken = default)
    {
        // The guid ties the two log lines of one call together and also appears in the error text.
        var requestGuid = Guid.NewGuid();
        _log.Information("{Method} request has been send to request uri: {RequestUri}, guid: {Guid}", request.Method,
            request.RequestUri, requestGuid);
        var sw = Stopwatch.StartNew();

        var response = await _httpClientFactory!.GetHttpClient().SendAsync(request, cancellationToken);

        sw.Stop();
        _log.Information("{Method} request {Guid} was completed with the status: {Status}, request uri: {RequestUri}, during {Elapsed} ms",
            request.Method, requestGuid, response.StatusCode, request.RequestUri, sw.Elapsed.TotalMilliseconds);

        var responseBytes = await response.Content.ReadAsByteArrayAsync(cancellationToken);
        var responseString = await response.Content.ReadAsStringAsync(cancellationToken);
        string? error = null;
        // 202 counts as an error even though it is a success status: 200 passes, but 202 and 404
        // both set error.
        if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Accepted)
        {
            error = $"Http error: {response.StatusCode} ({request.RequestUri}) - {responseString}, request guid: {requestGuid}";
        }

        // Any method other than GET is recorded as Post.
        var @event = new RequestEventEntity
        {
            Date = DateTime.Now,
            Type = request.Method == HttpMethod.Get ? RequestType.Get : RequestType.Post,
            Endpoint = request.RequestUri!.AbsoluteUri,
            Response = disableLogResponse ? null : responseString,
            Error = error,
            RequestMessage = requestEntity,
            AccessToken = request.Headers.Authorization?.Parameter
        };
        // FormUrlEncodedContent derives from ByteArrayContent, so it is excluded by name, while
        // StringContent bodies are still recorded.
        if (request.Content is ByteArrayContent and not FormUrlEncodedContent)
            @event.Request = await request.Content.ReadAsStringAsync(cancellationToken);
        // The event is stored with its request message, when the message is saved.
        requestEntity?.RequestEvents.Add(@event);

        // The event is attached before this throw, so failed calls are recorded too.
        if (error != null)
        {
            throw new HttpResponseException(error, response.StatusCode, response.Content);
        }

        return responseBytes;
    }
}
