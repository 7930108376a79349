namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;

/// <summary>
/// Section for getting signatures from CYRIBEXCrypto 
/// </summary>
public class CYRIBEXCryptoAuth
{
    /// <summary> Profile name <see langword="(Required)"/> </summary>
    public string CyribexCryptoProfile { get; set; }
    /// <summary> Cryptography type <see langword="(Required)"/> </summary>
    public CryptographyType CryptographyType { get; set; }
}
