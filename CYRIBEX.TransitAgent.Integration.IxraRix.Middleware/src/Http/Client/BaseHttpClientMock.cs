/*
 * Stands in for the real HTTP client. Instead of sending requests, ExecuteAsync hands each one to
 * GetSendResponseAsync, which picks a canned response by matching the request URI and method
 * against a fixed list of endpoint patterns. A canned response is a random four-digit id for POSTs
 * that create something, JSON read from files under _root, or a Word document for attachment
 * downloads. ExecuteAsync then treats the canned response like a real one: it logs and times it,
 * turns a non-success or 202 status into an HttpResponseException, and returns the body bytes.
 * Letter packages posted to the from-bank endpoint are remembered in the static _apiData map under
 * their generated id, so a later GET with that id gets back the poster's SourceId.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Package;
using Newtonsoft.Json;
using Serilog;
using IHttpClientFactory = CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client.Factories.Interface.IHttpClientFactory;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Client;

/// <summary>
/// Only ExecuteAsync is overridden here; every other member is inherited from BaseHttpClient.
/// </summary>
public class BaseHttpClientMock : BaseHttpClient
{
    /// <summary>
    /// Base directory for the mock response files; every file path below joins it with
    /// Services\Http\Client\Mock\ and a file name.
    /// </summary>
    private readonly string _root;
    /// <summary>
    /// Maps each id handed out for a from-bank letter package POST to the SourceId in that
    /// request's header; the matching GET reads it back using the id in its URI.
    /// </summary>
    public static  ConcurrentDictionary<string, string> _apiData  = new();
    public static ConcurrentDictionary<string, string> _statementsApiData = new();

    /// <summary>
    /// The response comes from GetSendResponseAsync, so no network call is made; requestEntity is
    /// only attached to the event record built below.
    /// </summary>
    protected override async Task<byte[]> ExecuteAsync(
        HttpRequestMessage            request,
        RequestMessageEntity?         requestEntity,
        bool                          disableLogResponse = false,
        CancellationToken             cancellationToken  = default)
    {
        // A fresh guid ties together the sent and completed log lines of one call.
        var requestGuid = Guid.NewGuid();
        _log.Information("{Method} request has been send to request uri: {RequestUri}, guid: {Guid}", request.Method, request.RequestUri,
                         requestGuid);

        // The elapsed time covers only the canned lookup, including any file reads it does.
        var sw = new Stopwatch();
        sw.Start();

        var response = await GetSendResponseAsync(request, cancellationToken);

        sw.Stop();

        _log.Information("{Method} request {Guid} was completed with the status: {Status}, request uri: {RequestUri}, during {Elapsed} ms",
                         request.Method, requestGuid, response.StatusCode, request.RequestUri, sw.Elapsed.TotalMilliseconds);

        string? error         = null;
        // The body is read twice: as bytes for the return value and as text for the error message
        // and event record. The StringContent and ByteArrayContent built for canned responses are
        // buffered, so they can be read more than once.
        var     responseBytes = await response.Content.ReadAsByteArrayAsync(cancellationToken);

        var responseString = await response.Content.ReadAsStringAsync(cancellationToken);
        // A 202 Accepted counts as an error even though IsSuccessStatusCode is true for it. Canned
        // responses are built without setting StatusCode, so they carry the default 200 OK and
        // pass this check.
        if (!response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Accepted)
        {
            error = $"Http error: {response.StatusCode} ({request.RequestUri}) - {responseString}, request guid: {requestGuid}";
        }

        // Records the exchange; any method other than GET, PUT included, is typed as Post.
        // AccessToken takes the parameter of the Authorization header, e.g. the token part of a
        // Bearer header.
        var @event = new RequestEventEntity
        {
            Date = DateTime.Now,
            Type = request.Method == HttpMethod.Get
                       ? Adapter.Enums.RequestType.Get
                       : Adapter.Enums.RequestType.Post,
            Endpoint = request.RequestUri!.AbsoluteUri,
            Response = responseString,
            Error    = error,
            RequestMessage = requestEntity,
            RequestMessageId = requestEntity?.Id,
            AccessToken = request.Headers?.Authorization?.Parameter
        };

        // Only string bodies are copied into the record; byte or stream content leaves Request
        // unset.
        if (request.Content != null && request.Content is StringContent)
            @event.Request = await request.Content.ReadAsStringAsync(cancellationToken);

        // The exception is thrown after the event is built, and it carries the status code and the
        // response content.
        if (error != null)
        {
            throw new HttpResponseException(error, response.StatusCode, response.Content);
        }

        // A null Content yields null rather than the bytes already read.
        return response.Content == null
                   ? null
                   : responseBytes;
    }

    /// <summary>
    /// Checks run top to bottom and the first match wins, so their order matters. The patterns are
    /// unanchored and also match longer URIs: from-bank/\d{4} matches .../from-bank/1234/status.
    /// That is why each /status check comes before its plain id check, and why
    /// letters/pack/from-bank is tested before the general letters/pack POST. Only the URI string
    /// and the method decide the branch.
    /// </summary>
    private async Task<HttpResponseMessage> GetSendResponseAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (request.RequestUri!.ToString().Contains("open-api/v1/accounts/requisites/pack/from-bank", StringComparison.InvariantCulture) &&
            request.Method == HttpMethod.Post)
        {
            // The upper bound of GetInt32 is exclusive, so ids run from 1000 to 9998 and always
            // have four digits, which matches the \d{4} patterns of the follow-up status and fetch
            // URIs.
            var id = RandomNumberGenerator.GetInt32(1000, 9999).ToString();
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent($"{id}")});
        }

        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/accounts/requisites/pack/from-bank/\d{4}/status") &&
            request.Method == HttpMethod.Get)
        {
            // The same status file answers the accounts, statements and letter package status
            // endpoints.
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\", "letters-request-status.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }

        // Reached only for URIs without /status, since those were answered just above.
        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/accounts/requisites/pack/from-bank/\d{4}") &&
            request.Method == HttpMethod.Get)
        {
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\", "accounts.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }

        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/statements/\d{4}/status") &&
            request.Method == HttpMethod.Get)
        {
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\", "letters-request-status.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }
        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/statements/\d{4}") &&
            request.Method == HttpMethod.Get)
        {
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\", "statement-response.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }
        // This comes after both statements GET patterns, so only a POST whose URI contains
        // statements gets here, and it receives a new id.
        if (request.RequestUri!.ToString().Contains("open-api/v1/statements", StringComparison.InvariantCulture) &&
            request.Method == HttpMethod.Post)
        {
            var id = RandomNumberGenerator.GetInt32(1000, 9999).ToString();
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent($"{id}")});
        }

        // There is no method check here, so any method on a letter package status URI gets the
        // status file.
        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/letters/pack/\d{4}/status"))
        {
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\",
                                                     "letters-request-status.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }

        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/letters/pack/from-bank/\d{4}/status") &&
            request.Method == HttpMethod.Get)
        {
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\",
                                                     "letters-request-status.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }

        // Any POST to a files URI is answered with a new id.
        if (request.RequestUri!.ToString().Contains("open-api/files", StringComparison.InvariantCulture) &&
            request.Method == HttpMethod.Post)
        {
            var id = RandomNumberGenerator.GetInt32(1000, 9999).ToString();
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent($"{id}")});
        }

        // Methods other than POST and GET skip both branches of this block and continue down the
        // list.
        if (request.RequestUri!.ToString().Contains("open-api/v1/letters/pack/from-bank", StringComparison.InvariantCulture))
        {
            if (request.Method == HttpMethod.Post)
            {
                var id = RandomNumberGenerator.GetInt32(1000, 9999).ToString();
                // The body is parsed as a package of LetterFromBankRequest only to read the
                // SourceId in its header.
                var requestPackageRoot = (await request.Content!.ReadAsStringAsync(cancellationToken)).ToModel<PackageRoot<LetterFromBankRequest>>();
                // A random id that is already taken is drawn again, so each POST gets an id of its
                // own. The dictionary is static, so mappings are shared by every instance and
                // persist for the process lifetime.
                while (!_apiData.TryAdd(id, requestPackageRoot.Header.SourceId))
                    id = RandomNumberGenerator.GetInt32(1000, 9999).ToString();

                return await Task.FromResult(new HttpResponseMessage {Content = new StringContent($"{id}")});
            }
            else if (request.Method == HttpMethod.Get)
            {                
                // The response package starts from letters-response.json; its header SourceId and
                // its payload are then overwritten.
                var packageRoot = JsonConvert.DeserializeObject<PackageRoot<string>>(
                                                                                     File.ReadAllText(
                                                                                                      Path.Combine(_root,
                                                                                                                   @"Services\Http\Client\Mock\",
                                                                                                                   "letters-response.json")))!;
                // The id is taken as the four digits after "from-bank/". An id that was never
                // posted leaves sourceId null, which is then written into the header as is.
                _apiData.TryGetValue(Regex.Match(request.RequestUri!.ToString(), @"from-bank/(\d{4})").Groups[1].Value, out var sourceId);
                packageRoot.Header.SourceId = sourceId!;
                var letterResponse = JsonConvert.DeserializeObject<BaseBankLetterPackageResponse<FromBankLetter>>(
                                                                                                    File.ReadAllText(
                                                                                                                     Path.Combine(_root,
                                                                                                                                  @"Services\Http\Client\Mock\",
                                                                                                                                  "letters.json")))!;
                // The payload holds the letters from letters.json, turned into a blob by ToBlob
                // and then Base64-encoded.
                packageRoot.Payload = Convert.ToBase64String(letterResponse.ToBlob());
                return await Task.FromResult(new HttpResponseMessage {Content = new StringContent($"{JsonConvert.SerializeObject(packageRoot)}")});
            }
        }

        // A from-bank package POST has already returned above, so only other package URIs reach
        // this POST check.
        if (request.RequestUri!.ToString().Contains("open-api/v1/letters/pack", StringComparison.InvariantCulture) &&
            request.Method == HttpMethod.Post)
        {
            var id = RandomNumberGenerator.GetInt32(1000, 9999).ToString();
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent($"{id}")});
        }

        // Marking a letter as read is acknowledged with an empty body.
        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/letters/\d{4}/read") &&
            request.Method == HttpMethod.Put)
        {
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(string.Empty)});
        }

        // Every attachment GET returns the same Word document as raw bytes, whatever attachment is
        // asked for.
        if (request.RequestUri!.ToString().Contains("open-api/v1/letters/attachment/", StringComparison.InvariantCulture) &&
            request.Method == HttpMethod.Get)
        {
            var responseBytes = File.ReadAllBytes(Path.Combine(_root, @"Services\Http\Client\Mock\", "Документ Microsoft Word.docx"));
            File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\", "letters-request-status.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new ByteArrayContent(responseBytes)});
        }

        // Token requests get the contents of token.json regardless of the credentials sent.
        if (request.RequestUri!.ToString().Contains("identity/connect/token", StringComparison.InvariantCulture) &&
            request.Method == HttpMethod.Post)
        {
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\", "token.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }

        // The id segment is optional, so both .../pack/55/status/details and
        // .../pack//status/details match, with any method.
        if (Regex.IsMatch(request.RequestUri!.ToString(), @"open-api/v1/payments/ruble/pack/(\d+)?/status/details"))
        {
            var json = File.ReadAllText(Path.Combine(_root, @"Services\Http\Client\Mock\",
                                                     "payment-request-status-details.json"));
            return await Task.FromResult(new HttpResponseMessage {Content = new StringContent(json)});
        }

        // A request that matches no pattern gets a default 200 OK response with no body set.
        return await Task.FromResult(new HttpResponseMessage());
    }
}
