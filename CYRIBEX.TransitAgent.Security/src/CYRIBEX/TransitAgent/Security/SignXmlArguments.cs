using System;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Security;

public class SignXmlArguments
{
    /// <summary>
    /// Xml object, created by request from sender
    /// </summary> 
    public XDocument Xml { get; set; }

    /// <summary>
    /// The user who requested to sign an xml.
    /// </summary>
    public ICertificateInfo Query { get; set; }

    /// <summary>
    /// Names the canonicalization method applied when signing.
    /// </summary>
    public string CanonicalizationMethod { get; set; }

    /// <summary>
    /// If provided, it will sign only the specified part
    /// </summary>
    public string XmlElementToSign { get; set; }

    /// <summary>
    /// Builds the template text from the template arguments.
    /// </summary>
    public Func<CreateXmlTemplateArguments, string> XmlTemplateFactory {get; set; }
   
    /// <summary>
    /// On default this is false
    /// </summary>
    public bool ConvertSerialNumberToDecimal { get; set; }

    /// <summary>
    /// Signature add custom XPath for signinig
    /// </summary> 
    public string SignXPath { get; set; }

    /// <summary>
    /// Add custom phase number, from signing phase 
    /// </summary> 
    public int PhaseNumber { get; set; }
}
