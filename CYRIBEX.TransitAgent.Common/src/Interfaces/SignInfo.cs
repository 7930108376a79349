namespace CYRIBEX.TransitAgent.Common.Interfaces;

/// <summary>
/// Signature data attached to a document; DetachedSign holds the signature separate from the signed
/// content, as base64.
/// </summary>
public class SignInfo
{
    /// <summary>
    /// Идентификатор подписанта
    /// </summary>
    public int SignerUserId { get; set; }

    /// <summary>
    /// Серийный номер сертификата подписанта
    /// </summary>
    public string CertificateSerialNumber { get; set; }

    /// <summary>
    /// Электронная подпись в формате base64
    /// </summary>
    public string DetachedSign { get; set; }

    /// <summary>
    /// Алгоритм подписи
    /// </summary>
    public string Algorithm { get; set; }

    /// <summary>
    /// Номер полписи
    /// </summary>
    public int SignCount { get; set; }

    /// <summary>
    /// Значение подписи
    /// </summary>
    public int? SignKind { get; set; }

    /// <summary>
    /// Id группы подписи (0,1)
    /// </summary>
    public string SignGroup { get; set; }

    /// <summary>
    /// Id текущей подписи
    /// </summary>
    public string KeyId { get; set; }
}
