namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

/// <summary>
/// Тип сертификата
/// </summary>
public enum BrasaTroCertificateType
{
    /// <summary>
    /// ГОСТ
    /// </summary>
    GOST = 1,

    /// <summary>
    /// RSA
    /// </summary>
    RSA = 2
}
