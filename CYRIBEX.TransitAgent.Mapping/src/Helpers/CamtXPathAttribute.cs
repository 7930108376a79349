/*
 * Attribute that stores either one XPath or a credit/debit XPath pair, and reads a value from an
 * XElement with it. GetValue picks which path to use, preferring the pair, and returns the matched
 * element's text.
 */
using System;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Mapping.Helpers;

public class CamtXPathAttribute : Attribute
{
    public string Path { get; set; }
    public string PathCrdt { get; set; }
    public string PathDbit { get; set; }

    public CamtXPathAttribute(string pathCRDT, string pathDBIT)
    {
        PathCrdt = pathCRDT;
        PathDbit = pathDBIT;
    }
    
    public CamtXPathAttribute(string path)
    {
        Path = path;
    }

    public string GetValue(XElement element, bool isContractorRequired)
    {
        string value = "";
        // If only one of the pair is set, Path is used instead; with nothing set, the result is an
        // empty string.
        if (!string.IsNullOrEmpty(PathCrdt) && !string.IsNullOrEmpty(PathDbit))
        {
            if (isContractorRequired)
            {
                var xpathElement = element.GetXPathElement("./CdtDbtInd");
                // A missing indicator, or one other than CRDT or DBIT, leaves the empty string; a
                // path that matches no element yields null.
                switch (xpathElement?.Value)
                {
                    case "CRDT":
                        value = element.GetXPathElement(PathCrdt)?.Value;
                        break;
                    case "DBIT":
                        value = element.GetXPathElement(PathDbit)?.Value;
                        break;
                }
            }
            else
            {
                // The debit path is used regardless of the indicator.
                value = element.GetXPathElement(PathDbit)?.Value;
            }
        }
        else if (!string.IsNullOrEmpty(Path))
        {
            value = element.GetXPathElement(Path)?.Value;
        }

        return value;
    }
}
