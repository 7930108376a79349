namespace CYRIBEX.TransitAgent.Security;

/// <summary>
/// Содержимое сертификата
/// </summary>
internal sealed class CertificateContent : ICertificateContent
{
    /// <summary>  
    /// Серийный номер сертификата формата [HexValue] загловные, строчный HEX-0-F
    ///  Аналог параметра SignatureId элемента секции Signatures
    /// </summary>
    public string SerialNumber { get; set; } = default!;

    /// <summary>
    /// Имя владельца ЭП
    /// Значение поля CN сертификата
    /// </summary>
    public string SubjectName { get; set; } = default!;

    /// <summary>
    /// Имя удостоверяющего центра
    /// Значение Issuer сертификата
    /// </summary>
    public string IssuerName { get; set; } = default!;

    /// <summary>
    /// Начало срока действия сертификата
    /// </summary>
    public DateTime? ValidFromDate { get; set; }

    /// <summary>
    /// Окончание срока действия сертификата
    /// </summary>
    public DateTime? ValidToDate { get; set; }

    /// <summary>
    /// Начало действия закрытого ключа
    /// </summary>
    public DateTime? ValidFromPrivateDate { get; set; }

    /// <summary>
    /// Окончание действия закрытого ключа
    /// </summary>
    public DateTime? ValidToPrivateDate { get; set; }

    /// <summary>
    /// Тип(алгоритм) ключа ЭП
    /// </summary>
    public string Algorithm { get; set; } = default!;

    /// <summary>
    /// Внешний идентификатор сертификата
    /// </summary>
    public string? ExternalId { get; set; }

    /// <summary>
    /// Псевдоним ключа
    /// </summary>
    public string? KeyAlias { get; set; }

    /// <summary>
    /// Тип сertificate store
    /// </summary>
    public int? KeystoreType { get; set; }

    /// <summary>
    /// Идентификатор certificate store
    /// </summary>
    public string? KeystoreId { get; set; }

    /// <summary>
    /// Идентификатор закрытого ключа
    /// </summary>
    public string? KeyId { get; set; }
}
