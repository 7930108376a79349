namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter;

/// <summary>
/// Информация о подписи документа из сообщения T-Банка
/// </summary>
public class BrasaTroDocumentSign
{
    /// <summary>
    /// Номер подписи
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Серийный номер сертификата
    /// </summary>
    public string CertificateSerialNumber { get; set; }

    /// <summary>
    /// Подпись (PKCS#7/CMS)
    /// </summary>
    public string Signature { get; set; }

    /// <summary>
    /// Группа подписей
    /// </summary>
    public string Group { get; set; }
}
