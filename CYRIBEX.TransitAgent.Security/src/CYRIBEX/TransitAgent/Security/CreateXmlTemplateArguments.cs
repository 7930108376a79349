/*
 * Carries the inputs for building an XML signature template; the document and string properties
 * hold null until a caller sets them.
 */
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Security;

public class CreateXmlTemplateArguments
{
    public XDocument Document { get; set; } = default!;

    public string SignatureMethod { get; set; } = default!;

    public string DigestMethod { get; set; } = default!;

    public string CanonicalizationMethod { get; set; } = default!;

    public string CertificateSerialNumber { get; set; } = default!;

    public string CertificateIssuerName { get; set; } = default!;

    public int PhaseNumber { get; set; }
}
