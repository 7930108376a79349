namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

/// <summary>
/// Интерфейс для доступа к Bifit.Signer.
/// </summary>
public interface ISigner
{    
    /// <summary>
    /// Открытие сессии подписи.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<ISession> OpenSession (CancellationToken cancellationToken);
}
