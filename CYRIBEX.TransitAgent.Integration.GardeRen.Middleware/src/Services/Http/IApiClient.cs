/*
 * Sits one level above IHttpClient. Every method takes a path, an access token, a credentials id
 * and the request message entity, with optional arguments and cancellation. All but one method
 * return the response body as a byte array.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http
{
    /// <summary>
    ///     Клиент запросов к API.
    /// </summary>
    public interface IApiClient
    {
        /// <summary>
        ///     Отправить запрос с access token в заголовке.
        /// </summary>
        /// <param name="path">Путь в API.</param>
        /// <param name="accessToken">Access token.</param>
        /// <param name="args">Параметры запроса.</param>
        Task<byte[]> GetWithAccessTokenAsync(
            string path,
            string accessToken,
            long credId,
            RequestMessageEntity requestEntity,
            Dictionary<string, object>? args = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This post variant can carry signFields, the structured fields prepared by
        /// ISignService.PrepareSignFields.
        /// </summary>
        Task<byte[]> PostWithAccessTokenAsync(
            string path,
            byte[] content,
            string accessToken,
            long credId,
            RequestMessageEntity requestEntity,
            Dictionary<string, object>? args = null,
            ICollection<IStructuredField>? signFields = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends file content and, unlike the plain post, lets the caller add headers but not sign
        /// fields.
        /// </summary>
        Task<byte[]> PostFileWithAccessTokenAsync(
            string path,
            byte[] content,
            string accessToken,
            long credId,
            RequestMessageEntity requestEntity,
            Dictionary<string, object>? args = null,
            Dictionary<string, object>? headers = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same parameters as GetWithAccessTokenAsync. The secured flag of
        /// IHttpClientFactory.Create is the one secured switch declared in these files.
        /// </summary>
        Task<byte[]> SecuredGetWithAccessTokenAsync(
            string path,
            string accessToken,
            long credId,
            RequestMessageEntity requestEntity,
            Dictionary<string, object>? args = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same parameters as PostWithAccessTokenAsync, including signFields.
        /// </summary>
        Task<byte[]> SecuredPostWithAccessTokenAsync(
            string path,
            byte[] content,
            string accessToken,
            long credId,
            RequestMessageEntity requestEntity,
            Dictionary<string, object>? args = null,
            ICollection<IStructuredField>? signFields = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// This is the only method here that returns an HttpResponse instead of a byte array.
        /// </summary>
        Task<HttpResponse> GetFileWithAccessTokenAsync(
            string path,
            string accessToken,
            long credId,
            RequestMessageEntity requestEntity,
            Dictionary<string, object>? args = null,
            Dictionary<string, object>? headers = null,
            CancellationToken cancellationToken = default);
    }
}
