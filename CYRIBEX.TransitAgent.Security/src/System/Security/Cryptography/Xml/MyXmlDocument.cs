using System.Xml;

namespace System.Security.Cryptography.Xml;

/// <summary>
/// Альтернатива XmlDocument с переопределенным default namespace
/// используется для генерирования трансформаций в SignedXml
/// </summary>
internal sealed class MyXmlDocument : XmlDocument
{
    /// <summary>
    /// Returns an ordinary attribute instead of a default one, so it counts as explicitly
    /// specified.
    /// </summary>
    protected override XmlAttribute CreateDefaultAttribute(string? prefix, string localName, string? namespaceURI)
    {
        return CreateAttribute(prefix, localName, namespaceURI);
    }
}
