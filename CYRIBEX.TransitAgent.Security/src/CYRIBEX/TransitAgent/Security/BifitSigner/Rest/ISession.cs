using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

/// <summary>
/// Сеанс подписи в Bifit.Signer.
/// </summary>
public interface ISession : IDisposable
{
    /// <summary>
    /// Получение списка доступных хранилищ ключей.
    /// </summary>
    /// <param name="type">Тип хранилища. 1 — программный, 2 — аппаратный.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<KeystoreInfo[]>> ListKeystores(int type, CancellationToken cancellationToken);
    /// <summary>
    /// Выбор хранилища ключей.
    /// </summary>
    /// <param name="type">Тип хранилища. 1 — программный, 2 — аппаратный.</param>
    /// <param name="id">Идентификатор хранилища ключей.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<KeystoreInfo>> SetKeystore(int type, string id, CancellationToken cancellationToken);

    /// <summary>
    /// Аутентификация в текущем хранилище ключей.
    /// </summary>
    /// <param name="pinCode">PIN-код.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<EmptyResult>> LoginKeystore(string pinCode, CancellationToken cancellationToken);

    /// <summary>
    /// Получение списка сертификатов открытых ключей.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<CertInfo[]>> ListCertificates(CancellationToken cancellationToken);

    /// <summary>
    /// Получение списка закрытых ключей.
    /// </summary>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<KeyInfo[]>> ListKeys(CancellationToken cancellationToken);

    /// <summary>
    /// Задание пары ключей для формирования подписи по идентификатору сертификата открытого ключа.
    /// </summary>
    /// <param name="certId">Идентификатор сертификата открытого ключа.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<KeyInfo>> SetKeyByCertificate(string certId, CancellationToken cancellationToken);

    /// <summary>
    /// Задание пары ключей для формирования подписи.
    /// </summary>
    /// <param name="keyAlias">Псевдоним ключа.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<KeyInfo>> SetKey(string keyAlias, CancellationToken cancellationToken);

    /// <summary>
    /// Вход в ключ для формирования подписи.
    /// </summary>
    /// <param name="password">Пароль.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<EmptyResult>> LoginKey(string password, CancellationToken cancellationToken);

    /// <summary>
    /// Получение CMS-сообщения с присоединённой подписью
    /// </summary>
    /// <param name="dataToSign">Подписываемые данные в кодировке Base64</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<string>> Sign(string dataToSign, CancellationToken cancellationToken);
    
    /// <summary>
    /// Разбор ЭП и получение атрибутов CMS-сообщения, в том числе срока действия сертификата, связанных с ним. 
    /// </summary>
    /// <param name="sign">CMS-сообщение в кодировке Base64.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<CmsSignInfo>> ParseCmsSign(string sign, CancellationToken cancellationToken);

    /// <summary>
    /// Разбор сертификата открытого ключа и получение его атрибутов.
    /// </summary>
    /// <param name="x509">Сертификат в формате DER, в кодировке Base64.</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<CertificateProperties>> ParseCertificate(string x509, CancellationToken cancellationToken);

    /// <summary>
    /// Задание метки времени, которая будет использоваться сервисом creation.time. 
    /// </summary>
    /// <param name="timestamp">Количество миллисекунд прошедших с 00:00:00 1 января 1970 UTC]</param>
    /// <param name="cancellationToken">Токен отмены запросов.</param>
    Task<BifitResponse<EmptyResult>>  SetTimestamp(long timestamp, CancellationToken cancellationToken);
}
