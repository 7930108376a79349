using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;
using IHttpClientFactory = CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Client.IHttpClientFactory;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http
{
    /// <summary>
    /// Thin wrapper over the client factory: every call builds a fresh client from credId and a TLS
    /// flag, sends one request, and hands back only the body, except for file downloads, where
    /// headers are kept too.
    /// </summary>
    public class ApiClient : IApiClient
    {
        private readonly IHttpClientFactory _httpClientFactory;

        public ApiClient(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Этот метод отправляет GET-запрос с токеном доступа на указанный URL-адрес сервера
        /// </summary>
        /// <param name="path">Путь</param>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="credId">Id настройки взаимодействия с ТБанком</param>
        /// <param name="requestEntity">Сущность запроса к ресурсу</param>
        /// <param name="args">Список аргументов</param>
        /// <param name="cancellationToken">Сигнал отмены</param>
        public async Task<byte[]> GetWithAccessTokenAsync(string path, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object> args = null, CancellationToken cancellationToken = default)
        {
            // Passing false asks for a client without the mutual-TLS certificate; only the Secured
            // methods pass true.
            var httpResponseMessage = await _httpClientFactory.Create(credId, false).GetAsync(path, requestEntity, accessToken, args, cancellationToken);

            // Only the body bytes reach the caller, so status and headers of the response are not
            // visible here; GetFileWithAccessTokenAsync is the one method that returns them.
            return httpResponseMessage.Content;
        }

        /// <summary>
        /// Этот метод отправляет POST-запрос с токеном доступа на указанный URL-адрес сервера
        /// </summary>
        /// <param name="path">Путь</param>
        /// <param name="content">Содержимое запроса</param>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="credId">Id настройки взаимодействия с ТБанком</param>
        /// <param name="requestEntity">Сущность запроса к ресурсу</param>
        /// <param name="args">Список аргументов</param>
        /// <param name="signFields">Список полей, соответсвующий поместам в заголовке SignatureInput. Формат генерации этого параметра соответсвует формату задания полей StructuredFields</param>
        /// <param name="cancellationToken">Сигнал отмены</param>
        public async Task<byte[]> PostWithAccessTokenAsync(string path, byte[] content, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object> args = null, ICollection<IStructuredField> signFields = null, CancellationToken cancellationToken = default)
        {
            // signFields is forwarded as given; a null value goes to PostAsync unchanged, and what
            // is signed then is decided there.
            var httpResponseMessage = await _httpClientFactory.Create(credId, false).PostAsync(path, content, requestEntity, accessToken, args, signFields, cancellationToken);

            return httpResponseMessage.Content;
        }

        /// <summary>
        /// Этот метод отправляет POST-запрос с файлом и токеном доступа на указанный URL-адрес сервера
        /// </summary>
        /// <param name="path">Путь</param>
        /// <param name="content">Содержимое запроса</param>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="credId">Id настройки взаимодействия с ТБанком</param>
        /// <param name="requestEntity">Сущность запроса к ресурсу</param>
        /// <param name="args">Список аргументов</param>
        /// <param name="headers">Список заголовков</param>
        /// <param name="cancellationToken">Сигнал отмены</param>
        public async Task<byte[]> PostFileWithAccessTokenAsync(string path, byte[] content, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object> args = null, Dictionary<string, object> headers = null, CancellationToken cancellationToken = default)
        {
            // Extra headers go to PostFileAsync as a dictionary of objects, so their string form
            // is decided by the client, not here.
            var httpResponseMessage = await _httpClientFactory.Create(credId, false).PostFileAsync(path, content, requestEntity, accessToken, args, headers, cancellationToken);

            return httpResponseMessage.Content;
        }

        /// <summary>
        /// Этот метод отправляет GET-запрос с токеном доступа и MTLS сертификатом на указанный URL-адрес сервера
        /// </summary>
        /// <param name="path">Путь</param>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="credId">Id настройки взаимодействия с ТБанком</param>
        /// <param name="requestEntity">Сущность запроса к ресурсу</param>
        /// <param name="args">Список аргументов</param>
        /// <param name="cancellationToken">Сигнал отмены</param>
        public async Task<byte[]> SecuredGetWithAccessTokenAsync(string path, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object> args = null, CancellationToken cancellationToken = default)
        {
            // true selects the mutual-TLS client for this credential, so the certificate is looked
            // up by the same credId as the plain calls.
            var httpResponseMessage = await _httpClientFactory.Create(credId, true).GetAsync(path, requestEntity, accessToken, args, cancellationToken);

            return httpResponseMessage.Content;
        }

        /// <summary>
        /// Этот метод отправляет POST-запрос с токеном доступа и MTLS сертификатом на указанный URL-адрес сервера
        /// </summary>
        /// <param name="path">Путь</param>
        /// <param name="content">Содержимое запроса</param>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="credId">Id настройки взаимодействия с ТБанком</param>
        /// <param name="requestEntity">Сущность запроса к ресурсу</param>
        /// <param name="args">Список аргументов</param>
        /// <param name="signFields">Список полей, соответсвующий поместам в заголовке SignatureInput. Формат генерации этого параметра соответсвует формату задания полей StructuredFields</param>
        /// <param name="cancellationToken">Сигнал отмены</param>
        public async Task<byte[]> SecuredPostWithAccessTokenAsync(string path, byte[] content, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object> args = null, ICollection<IStructuredField> signFields = null, CancellationToken cancellationToken = default)
        {
            // Same call as PostWithAccessTokenAsync except for the true flag; keep both in step
            // when changing arguments.
            var httpResponseMessage = await _httpClientFactory.Create(credId, true).PostAsync(path, content, requestEntity, accessToken, args, signFields, cancellationToken);

            return httpResponseMessage.Content;
        }
        
        /// <summary>
        /// Этот метод отправляет GET-запрос с токеном доступа на указанный URL-адрес сервера
        /// </summary>
        /// <param name="path">Путь</param>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="credId">Id настройки взаимодействия с ТБанком</param>
        /// <param name="requestEntity">Сущность запроса к ресурсу</param>
        /// <param name="args">Список аргументов</param>
        /// <param name="headers">Список заголовков</param>
        /// <param name="cancellationToken">Сигнал отмены</param>
        public async Task<HttpResponse> GetFileWithAccessTokenAsync(string path, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object> args = null, Dictionary<string, object> headers = null, CancellationToken cancellationToken = default)
        {
            // The whole response object is returned rather than its Content, because downloads
            // need the headers alongside the file bytes.
            return await _httpClientFactory.Create(credId, false).GetFileAsync(path, requestEntity, accessToken, args, headers, cancellationToken);
        }

    }
}
