/*
 * Declares HTTP operations that each take a path and the request message entity and return an
 * HttpResponse. The bearer token, arguments and cancellation are all optional. Instances are
 * disposable and come from IHttpClientFactory.Create for a credentials id.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client
{
    public interface IHttpClient : IDisposable
    {
        /// <summary>
        /// This overload sends no body and takes string-valued arguments, while the others take
        /// object-valued ones.
        /// </summary>
        Task<HttpResponse> PostAsync(string path, RequestMessageEntity requestEntity, string? bearerToken = null, Dictionary<string, string>? args = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// This is the only overload that accepts signFields, the structured fields that
        /// ISignService.PrepareSignFields builds.
        /// </summary>
        Task<HttpResponse> PostAsync(string path, byte[] content, RequestMessageEntity requestEntity, string? bearerToken = null, Dictionary<string, object>? args = null, ICollection<IStructuredField>? signFields = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// The file variants, this one and GetFileAsync, also accept extra headers.
        /// </summary>
        Task<HttpResponse> PostFileAsync(string path, byte[] content, RequestMessageEntity requestEntity, string? bearerToken = null, Dictionary<string, object>? args = null, Dictionary<string, object>? headers = null, CancellationToken cancellationToken = default);
        Task<HttpResponse> GetAsync(string path, RequestMessageEntity requestEntity, string? bearerToken = null, Dictionary<string, object>? args = null, CancellationToken cancellationToken = default);
        Task<HttpResponse> GetFileAsync(string path, RequestMessageEntity requestEntity, string? bearerToken = null, Dictionary<string, object>? args = null, Dictionary<string, object>? headers = null, CancellationToken cancellationToken = default);
    }
}
