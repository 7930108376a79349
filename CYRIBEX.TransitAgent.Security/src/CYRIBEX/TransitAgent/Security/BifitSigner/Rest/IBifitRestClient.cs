using RestSharp;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

/// <summary>
/// Интерфейс для реализации HTTP-клиента Bifit.Signer. 
/// </summary>
public interface IBifitRestClient
{
    /// <summary>
    /// Отправка запроса на сервер Bifit.Signer.
    /// </summary>
    /// <param name="request">Запрос для отправки.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    /// <typeparam name="T">Результирующий тип содержимого получаемого ответа.</typeparam>
    /// <returns>Результат выполнения запроса.</returns>
    Task<T> ExecuteRequest<T>(RestRequest request, CancellationToken cancellationToken) where T : class;
}
