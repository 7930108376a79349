/*
 * Sends HTTP requests to a partner service through one injected HttpClient, and records each
 * exchange through the unit of work's request event repository. The public Post and Get methods
 * only build the request message: URL, body, optional bearer header and extra headers. They then
 * hand it to ExecuteAsync. ExecuteAsync adds the partner and tracing headers, sends the request,
 * logs the timing and stores a RequestEventEntity. It then either throws HttpResponseException or
 * returns the response headers and raw body bytes. Each call gets fresh request and idempotency
 * GUIDs, so a repeated call through these methods never reuses an idempotency key.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Consts;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Helpers;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;
using Serilog;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client
{
    public class BaseHttpClient : IHttpClient
    {
        private const string BEARER = "Bearer";

        private const string PARTNER_NAME_HEADER = "partner-name";

        private const string PARTNER_NAME_HEADER_VALUE = "multibank";

        private const string X_REQUEST_ID_HEADER = "X-Request-Id";

        private const string X_IDEMPOTENCY_KEY_HEADER = "X-Idempotency-Key";

        private readonly IUnitOfWork _unitOfWork;

        private readonly System.Net.Http.HttpClient _httpClient;

        private readonly string _baseUrl;

        private bool _disposed;

        private readonly ILogger _log = Log.ForContext<BaseHttpClient>();

        public BaseHttpClient(
            IUnitOfWork unitOfWork,
            System.Net.Http.HttpClient httpClient,
            string baseUrl)
        {
            _unitOfWork = unitOfWork;
            _httpClient = httpClient;
            // Only a null baseUrl is rejected; an empty string passes and is later combined by
            // UrlHelper.BuildUrl.
            _baseUrl = baseUrl ?? throw new System.ArgumentException("baseUrl is not defined");
        }

        public async Task<HttpResponse> PostAsync(
            string path,
            RequestMessageEntity requestEntity,
            string? bearerToken = null,
            Dictionary<string, string> args = default,
            CancellationToken cancellationToken = default)
        {
            // This overload uses path as given rather than building it from _baseUrl. Its args go
            // into a form-encoded body, not the query string, and null args give an empty form
            // body.
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            request.Content = new FormUrlEncodedContent(args ?? new Dictionary<string, string>());

            if (!string.IsNullOrEmpty(bearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(BEARER, bearerToken);
            }

            return await ExecuteAsync(request, requestEntity, null, cancellationToken);
        }

        public async Task<HttpResponse> PostAsync(
            string path,
            byte[]? content,
            RequestMessageEntity requestEntity,
            string? bearerToken = null,
            Dictionary<string, object> args = default,
            ICollection<IStructuredField> signFields = null,
            CancellationToken cancellationToken = default)
        {
            // Here args are passed to UrlHelper.BuildUrl together with the base URL and path.
            var request = new HttpRequestMessage(HttpMethod.Post, UrlHelper.BuildUrl(_baseUrl, path, args));

            // The bytes are decoded as UTF-8 and sent as JSON text, and null content becomes an
            // empty body. Because this is StringContent, it is the only kind of body ExecuteAsync
            // copies into the stored request event.
            request.Content = new StringContent(System.Text.Encoding.UTF8.GetString(content ?? Array.Empty<byte>()), System.Text.Encoding.UTF8, "application/json");

            if (!string.IsNullOrEmpty(bearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(BEARER, bearerToken);
            }

            // This is the only overload that forwards signFields; ExecuteAsync adds one header per
            // field.
            return await ExecuteAsync(request, requestEntity, signFields, cancellationToken);
        }

        public async Task<HttpResponse> PostFileAsync(
            string path,
            byte[]? content,
            RequestMessageEntity requestEntity,
            string? bearerToken = null,
            Dictionary<string, object>? args = default,
            Dictionary<string, object>? headers = null,
            CancellationToken cancellationToken = default)
        {
            var httpContent = new ByteArrayContent(content ?? Array.Empty<byte>())
            {
                Headers = { ContentType = new MediaTypeHeaderValue("application/octet-stream") }
            };

            // Extra headers go on the content, next to the octet-stream content type, not on the
            // request. Each value is converted with ToString.
            if (headers != null)
            {
                foreach (var h in headers)
                    httpContent.Headers.Add(h.Key, h.Value.ToString());
            }

            var request = new HttpRequestMessage(HttpMethod.Post, UrlHelper.BuildUrl(_baseUrl, path, args))
            {
                Content = httpContent,
            };

            if (!string.IsNullOrEmpty(bearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(BEARER, bearerToken);
            }

            return await ExecuteAsync(request, requestEntity, null, cancellationToken);
        }

        public async Task<HttpResponse> GetAsync(
            string path,
            RequestMessageEntity requestEntity,
            string? bearerToken = null,
            Dictionary<string, object> args = null,
            CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, UrlHelper.BuildUrl(_baseUrl, path, args));

            if (!string.IsNullOrEmpty(bearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(BEARER, bearerToken);
            }
            
            return await ExecuteAsync(request, requestEntity, null, cancellationToken);
        }

        public async Task<HttpResponse> GetFileAsync(
            string path,
            RequestMessageEntity requestEntity,
            string? bearerToken = null,
            Dictionary<string, object> args = null,
            Dictionary<string, object> headers = null,
            CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, UrlHelper.BuildUrl(_baseUrl, path, args));

            // Unlike PostFileAsync, the extra headers go on the request itself, since this GET has
            // no content.
            if (headers != null)
            {
                foreach (var h in headers)
                    request.Headers.Add(h.Key, h.Value.ToString());
            }

            if (!string.IsNullOrEmpty(bearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(BEARER, bearerToken);
            }

            return await ExecuteAsync(request, requestEntity, null, cancellationToken);
        }

        private async Task<HttpResponse> ExecuteAsync(
            HttpRequestMessage request,
            RequestMessageEntity requestEntity,
            ICollection<IStructuredField> signFields = null,
            CancellationToken cancellationToken = default)
        {
            // requestGuid is both logged and sent as X-Request-Id, so local log lines for one call
            // share it. The idempotency key is new on every call.
            var requestGuid = Guid.NewGuid();
            var xIdempotencyKey = Guid.NewGuid();
            _log.Information("{Method} request has been send to request URI: {RequestUri}, guid: {Guid}", request.Method, request.RequestUri, requestGuid);
            request.Headers.Add(PARTNER_NAME_HEADER, PARTNER_NAME_HEADER_VALUE);
            request.Headers.Add(X_REQUEST_ID_HEADER, requestGuid.ToString());
            request.Headers.Add(X_IDEMPOTENCY_KEY_HEADER, xIdempotencyKey.ToString());

            // Each field adds one header named by HeaderName with the value from GetHeaderValue; a
            // null or empty collection adds none.
            if (signFields != null && signFields.Any())
            {
                foreach (var field in signFields)
                    request.Headers.Add(field.HeaderName, field.GetHeaderValue());
            }

            // request.ToString() includes the headers, so the bearer value is masked before the
            // request is logged.
            _log.Information(MaskBearerToken(request.ToString(), request.Headers.Authorization?.Parameter));

            var sw = new Stopwatch();
            sw.Start();
            var response = await _httpClient.SendAsync(request, cancellationToken);
            sw.Stop();

            // The X-Request-Id logged and stored is the one the server returns, not requestGuid.
            // It is null when the response lacks that header.
            string xRequestId = response.Headers.TryGetValues(X_REQUEST_ID_HEADER, out var header)
                    ? header.FirstOrDefault()
                    : null;
            
            _log.Information("{Method} request {Guid} was completed with the status: {Status}, request URI: {RequestUri}, X-Request-Id: {XRequestId}, during {Elapsed} ms",
                request.Method, requestGuid, response.StatusCode, request.RequestUri, xRequestId, sw.Elapsed.TotalMilliseconds);

            string error = null;

            var responseByte = await response.Content.ReadAsByteArrayAsync(cancellationToken);
            // For GET requests whose path contains EndPoints.FILES, the body is kept only as
            // bytes, so no text appears in an error message or in the stored Response. All other
            // responses are read both as bytes and as text.
            var responseString = request.Method == HttpMethod.Get && request.RequestUri.AbsolutePath.Contains(EndPoints.FILES)
                                ? null
                                : await response.Content.ReadAsStringAsync(cancellationToken);
            // A 202 Accepted is treated as an error even though it is a success status. For
            // example, a 202 yields "HTTP error: Accepted (uri) - body, request guid: guid" and
            // then an exception.
            if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Accepted)
            {
                error = $"HTTP error: {response.StatusCode} ({request.RequestUri}) - {responseString}, request guid: {requestGuid}";
            }

            // Date uses local time. GET maps to Query and every other method to Command.
            // AccessToken keeps the unmasked bearer token.
            var requestEvent = new RequestEventEntity
            {
                Date = DateTime.Now,
                Type = request.Method == HttpMethod.Get
                    ? Adapter.Enums.RequestType.Query
                    : Adapter.Enums.RequestType.Command,
                Endpoint = request.RequestUri.AbsoluteUri,
                Response = responseString,
                Error = error,
                RequestMessage = requestEntity,
                RequestMessageId = requestEntity.Id,
                AccessToken = request.Headers?.Authorization?.Parameter,
                XRequestId = xRequestId
            };

            // Only StringContent bodies, which come from the JSON PostAsync overload, are stored.
            // Form-encoded and file bodies are not stored.
            if (request.Content is StringContent)
                requestEvent.Request = await request.Content.ReadAsStringAsync(cancellationToken);

            // The event is added before the error check, so failed calls are recorded as well.
            await _unitOfWork.RequestEventRepository.AddAsync(requestEvent, cancellationToken);

            // The exception carries the message, the status code and the response content for the
            // caller.
            if (error != null)
                throw new HttpResponseException(error, response.StatusCode, response.Content);

            if (response.Content == null)
                return null;

            // Header values stay as sequences because a header may repeat. Content is the byte
            // array read earlier, even when no text was read.
            return new HttpResponse()
            {
                Headers = response.Headers.ToDictionary(h => h.Key, h => h.Value),
                Content = responseByte
            };
        }

        /// <summary>
        /// Replaces every occurrence of token in text with "***". For example, "Authorization:
        /// Bearer abc123" with token "abc123" becomes "Authorization: Bearer ***". Empty text or a
        /// missing token returns text unchanged.
        /// </summary>
        private static string MaskBearerToken(
            string text,
            string? token)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(token))
                return text;

            return text.Replace(token, "***");
        }

        protected virtual void Dispose(
            bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        public void Dispose()
        {
            // Calls the virtual overload with disposing set to true, so a derived class that
            // overrides it is reached through this method.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
