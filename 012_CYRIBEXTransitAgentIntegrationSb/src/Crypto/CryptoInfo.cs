namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Crypto;

/// <summary>
/// Crypto identifier and type for an adapter user.
/// </summary>
public sealed class CryptoInfo
{
    public string CryptoId { get; set; }

    public string CryptoType { get; set; }
}
