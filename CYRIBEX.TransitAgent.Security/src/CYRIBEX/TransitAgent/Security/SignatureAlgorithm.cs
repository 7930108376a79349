using System.ComponentModel;

namespace CYRIBEX.TransitAgent.Security;

/// <summary>
/// Перечисление алгоритмов подписи.
/// </summary>
public enum SignatureAlgorithm
{
    /// <summary>
    /// алгоритм подписи ГОСТ Р 34.10-2001 и хеширования ГОСТ Р 34.11-94
    /// </summary>
    [Description("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411")]
    Gost_34_11_94   = 100,

    /// <summary>
    /// алгоритм подписи ГОСТ Р 34.10-2012 256 и хеширования ГОСТ Р 34.11-2012 256
    /// </summary>
    [Description("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256")]
    Gost_34_11_2012_256 = 101,
    /// <summary>
    /// алгоритм подписи ГОСТ Р 34.10-2012 512 и хеширования ГОСТ Р 34.11-2012 512
    /// </summary>
    [Description("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512")]
    Gost_34_11_2012_512 = 102
}
