namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Crypto;

/// <summary>
/// Crypto identifier and type for an adapter user, and the crypto info of a CryptoInfosResponse.
/// </summary>
public sealed class CryptoInfo
{
    public string CryptoId { get; set; }

    public string CryptoType { get; set; }

    /// <summary>
    /// Kept only so that messages in the old format still deserialize. The new format does not
    /// send this field, so it is null for those messages.
    /// </summary>
    [Obsolete("В новом формате нет поля CertBank, в котором был сертификат банка")]
    public string CertBank { get; set; }

    public string CertBankUuid { get; set; }

    public string CertCenterCode { get; set; }

    public string CertCenterNum { get; set; }

    /// <summary>
    /// Certificates of the certification authorities, one string per certificate.
    /// </summary>
    public IEnumerable<string> CertsCA { get; set; }

    /*
     * Список информации о сертификатах и активности ключа.
     */
    public IEnumerable<CryptoUserInfo> CryptoUserInfos { get; set; }
}
