/*
 * Three public calls build an HttpRequestMessage and pass it to ExecuteAsync. ExecuteAsync adds
 * the token headers, sends the request, logs how long it took and adds a request event for the
 * exchange to the unit of work's repository. It then returns the body or throws
 * HttpResponseException. Nothing here calls SaveAsync, so the event is stored only when the caller
 * saves the unit of work. A send or body read that itself throws, such as a cancellation, leaves
 * no event.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Enums;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Helpers;
using Serilog;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Client;

/// <summary>
/// Sends requests to the bank and records each exchange as a request event of the request message.
/// </summary>
public class BaseHttpClient : IHttpClient
{
    private const string ID_TOKEN_HEADER = "X-Id-Token";

    private readonly IConfigBase _config;
    private readonly IUnitOfWork _unitOfWork;
    private readonly System.Net.Http.HttpClient _httpClient;
    private readonly ILogger _log = Log.ForContext<BaseHttpClient>();

    public BaseHttpClient(IConfigBase config, IUnitOfWork unitOfWork, HttpClientFactory httpClientFactory)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        // Create asks the factory for its default-key client, and this class never disposes it.
        _httpClient = httpClientFactory.Create();
    }

    public Task<byte[]> GetAsync(string path, RequestMessageEntity requestEntity, string accessToken, string idToken,
        Dictionary<string, object>? args = null, CancellationToken cancellationToken = default)
    {
        // BuildUrl joins CLIENT_SERVICE_URL and path with exactly one slash and throws
        // ArgumentException when the address is unset. Arguments with null values are left out of
        // the query, so args {from=1, to=null} add only ?from=1.
        var request = new HttpRequestMessage(HttpMethod.Get, UrlHelper.BuildUrl(_config[DefaultConfigKeys.CLIENT_SERVICE_URL], path, args));
        return ExecuteAsync(request, requestEntity, accessToken, idToken, cancellationToken);
    }

    public Task<byte[]> PostAsync(string path, byte[] content, ContentType contentType, RequestMessageEntity requestEntity,
        string accessToken, string idToken, Dictionary<string, object>? args = null,
        CancellationToken cancellationToken = default)
    {
        // Any ContentType other than Xml is sent as application/json, and both carry charset
        // utf-8.
        var request = new HttpRequestMessage(HttpMethod.Post, UrlHelper.BuildUrl(_config[DefaultConfigKeys.CLIENT_SERVICE_URL], path, args))
        {
            Content = new ByteArrayContent(content)
            {
                Headers = { ContentType = new MediaTypeHeaderValue(contentType == ContentType.Xml ? "application/xml" : "application/json") { CharSet = "utf-8" } }
            }
        };
        return ExecuteAsync(request, requestEntity, accessToken, idToken, cancellationToken);
    }

    public Task<byte[]> PostAsync(string url, RequestMessageEntity requestEntity, string basicToken,
        Dictionary<string, string> form, CancellationToken cancellationToken = default)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) };
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", basicToken);
        // The URL is used as given, not joined to CLIENT_SERVICE_URL. The null tokens keep
        // ExecuteAsync from replacing the Basic header with a Bearer one, so the event is recorded
        // with no access token.
        return ExecuteAsync(request, requestEntity, null, null, cancellationToken);
    }

    private async Task<byte[]> ExecuteAsync(HttpRequestMessage request, RequestMessageEntity requestEntity,
        string? accessToken, string? idToken, CancellationToken cancellationToken)
    {
        // Only null skips the Bearer header, while the id token below is also skipped when empty.
        if (accessToken != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        if (!string.IsNullOrEmpty(idToken))
        {
            request.Headers.Add(ID_TOKEN_HEADER, idToken);
        }

        var sw = Stopwatch.StartNew();
        using var response = await _httpClient.SendAsync(request, cancellationToken);
        var content = await response.Content.ReadAsByteArrayAsync(cancellationToken);
        _log.Information("{Method} {Uri} completed with {Status} in {Elapsed} ms", request.Method,
            request.RequestUri, response.StatusCode, sw.Elapsed.TotalMilliseconds);

        // A 404 answer becomes "HTTP error: 404 NotFound (uri) - body", with the body read as
        // UTF-8.
        string? error = response.IsSuccessStatusCode
            ? null
            : $"HTTP error: {(int)response.StatusCode} {response.StatusCode} ({request.RequestUri}) - {Encoding.UTF8.GetString(content)}";
        // The event is added for failures too, before the throw below, so the error text stays
        // with the exchange. Any method other than GET is typed POST. A request message with Id 0
        // is not stored yet, so it is linked through the navigation property; a stored one is
        // linked by its key alone.
        await _unitOfWork.RequestEventRepository.AddAsync(new RequestEventEntity
        {
            Date = DateTime.Now,
            Type = request.Method == HttpMethod.Get ? Adapter.Enums.RequestType.GET : Adapter.Enums.RequestType.POST,
            Endpoint = request.RequestUri?.AbsoluteUri,
            Response = Encoding.UTF8.GetString(content),
            Error = error,
            AccessToken = accessToken,
            RequestMessage = requestEntity.Id == 0 ? requestEntity : null,
            RequestMessageId = requestEntity.Id == 0 ? null : requestEntity.Id
        }, cancellationToken);

        if (error != null)
        {
            throw new HttpResponseException(error, response.StatusCode);
        }

        return content;
    }
}
