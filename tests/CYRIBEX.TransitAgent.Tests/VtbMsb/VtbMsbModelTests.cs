/*
 * Checks the SOAP output of RequestFactory and the final-status rule for bank statuses. The first
 * test runs the README example and checks that the bytes carry a windows-1251 XML declaration and
 * encode Cyrillic text in that code page. It then checks that they parse into an envelope whose
 * body element is in the urn namespace built from the namespace argument. The second test turns
 * the envelope off and expects the request element as the document root. The theory lists which
 * statuses count as final.
 */
using System.Text;
using System.Xml;
using CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Enums;
using CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Extensions;
using CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Requests;

namespace CYRIBEX.TransitAgent.Tests.VtbMsb;

public class VtbMsbModelTests
{
    [Fact]
    public void ReadmeExample_RequestFactory_WritesWindows1251SoapRequest()
    {
        // --- the README example, as written ---
        byte[] request = RequestFactory.Create(new RequestData("GetStatus", "Bank", new[]
        {
            new RequestField { Name = "login", Type = XsiType.String, Value = "Иванов" },
            new RequestField { Name = "count", Type = XsiType.Integer, Value = 3 },
            new RequestField { Name = "doc", Type = XsiType.String, Value = "<a/>", IsCData = true }
        }));
        // Decodes the request with the factory's own encoding for display; the assertions do not
        // depend on this output.
        Console.WriteLine(Encodings.WinEncoding.GetString(request));
        // --- end of the example ---

        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"windows-1251\"?>", Encoding.ASCII.GetString(request));
        // Comparing the hex of the windows-1251 bytes proves the text is encoded in that code
        // page, which comparing decoded strings would not show.
        Assert.Contains(Convert.ToHexString(Encoding.GetEncoding("windows-1251").GetBytes(">Иванов<")), Convert.ToHexString(request));

        var xml = new XmlDocument();
        using (var stream = new MemoryStream(request))
        {
            // XmlDocument reads the declared encoding from the stream, so the Cyrillic value reads
            // back intact.
            xml.Load(stream);
        }

        var ns = new XmlNamespaceManager(xml.NameTable);
        ns.AddNamespace("env", "http://schemas.xmlsoap.org/soap/envelope/");
        // The request element's namespace is urn: followed by the namespace argument.
        ns.AddNamespace("x", "urn:Bank");
        var root = xml.SelectSingleNode("/env:Envelope/env:Body/x:GetStatus", ns)!;
        Assert.Equal("Иванов", root["login"]!.InnerText);
        // XsiType.Integer is written as an xsi:type attribute of xsd:int.
        Assert.Equal("xsd:int", root["count"]!.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance"));
        Assert.Equal("<a/>", root["doc"]!.InnerText);
        // IsCData keeps the markup as text inside a CDATA section instead of parsing it into a
        // child element.
        Assert.IsType<XmlCDataSection>(root["doc"]!.FirstChild);
    }

    [Fact]
    public void RequestFactory_WritesARequestWithoutTheEnvelope()
    {
        // With WrapSoapEnvelope false, Envelope and Body are dropped and the request element
        // becomes the root. That element must still declare the xsd prefix used by its xsi:type
        // values.
        byte[] request = RequestFactory.Create(new RequestData("GetStatus", "Bank", new[]
        {
            new RequestField { Name = "count", Type = XsiType.Integer, Value = 3 }
        }) { WrapSoapEnvelope = false });

        var xml = new XmlDocument();
        using (var stream = new MemoryStream(request))
        {
            xml.Load(stream);
        }

        Assert.Equal("urn:Bank", xml.DocumentElement!.NamespaceURI);
        var count = xml.DocumentElement["count"]!;
        Assert.Equal("3", count.InnerText);
        Assert.Equal("xsd:int", count.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance"));
        Assert.Equal("http://www.w3.org/2001/XMLSchema", count.GetNamespaceOfPrefix("xsd"));
    }

    [Theory]
    [InlineData(BankStatus.DONE, true)]
    [InlineData(BankStatus.PARTIALLY_DONE, true)]
    [InlineData(BankStatus.DELETED, true)]
    [InlineData(BankStatus.PROCESSED, false)]
    [InlineData(BankStatus.UNKNOWN, false)]
    public void IsFinalStatus(BankStatus status, bool expected)
    {
        // Only these five statuses are checked; DONE, PARTIALLY_DONE and DELETED are final,
        // PROCESSED and UNKNOWN are not.
        Assert.Equal(expected, status.IsFinalStatus());
    }
}
