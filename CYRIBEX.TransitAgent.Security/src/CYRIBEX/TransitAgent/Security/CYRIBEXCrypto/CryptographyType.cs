namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;

/// <summary>
/// Enum типов криптографии
/// </summary>
public enum CryptographyType
{
   /// <summary>
   /// RSA шифрование
   /// </summary>
   RSA,
   /// <summary>
   /// ГОСТ шифрование
   /// </summary>
   GOST
}
