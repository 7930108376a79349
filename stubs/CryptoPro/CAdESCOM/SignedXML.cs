// Stand-in for the CAdESCOM SignedXML COM class: XML-DSig signing from a template (the Signature
// element is already in the document, its digests, signature value and certificate empty) and
// verifying, with System.Security.Cryptography.Xml and the GOST algorithms of GostXmlDsig.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace CAdESCOM
{
    public sealed class SignedXML : ISignedXML
    {
        public string Content { get; set; } = string.Empty;

        public CADESCOM_XML_SIGNATURE_TYPE SignatureType { get; set; }

        public CAPICOM.Signers Signers { get; private set; } = new(Array.Empty<CAPICOM.Signer>());

        /// <summary>
        /// Fills the template's Signature element (the one XPath selects, else the first one with an
        /// empty SignatureValue) and returns the signed document.
        /// </summary>
        public string Sign(object Signer, string XPath = "")
        {
            // Only the template type is handled here: the enveloped and enveloping types fail with
            // E_NOTIMPL in this stub, unlike CAdESCOM, whose Sign builds the Signature element
            // itself for those two types.
            if (SignatureType != CADESCOM_XML_SIGNATURE_TYPE.CADESCOM_XML_SIGNATURE_TYPE_TEMPLATE)
            {
                throw new COMException($"Signature type {SignatureType} is not supported", unchecked((int)0x80004001));
            }

            GostXmlDsig.Register();
            var signer = (CPSigner)Signer;
            var certificate = (CAPICOM.Certificate)signer.Certificate;
            if (certificate.ValidToDate < DateTime.Now)
            {
                throw new COMException($"Certificate {certificate.SerialNumber} has expired", GostAlgorithms.CertificateExpired);
            }

            var key = new GostKey(certificate.GetPrivateKey(signer.KeyPin));
            var document = Load(Content);
            var signature = SelectSignatures(document, XPath)
                                .FirstOrDefault(s => string.IsNullOrWhiteSpace(Child(s, "SignatureValue")?.InnerText))
                            ?? throw new COMException("The template has no Signature element to fill", unchecked((int)0x80004005));

            foreach (XmlElement x509 in signature.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl))
            {
                if (string.IsNullOrWhiteSpace(x509.InnerText))
                {
                    x509.InnerText = Convert.ToBase64String(certificate.X509.RawData);
                }
            }

            // The references' digests, computed by SignedXml over the document as it stands.
            var digests = new SignedXml(document);
            digests.LoadXml(signature);
            digests.SigningKey = key;
            digests.ComputeSignature();
            var digestValues = Child(signature, "SignedInfo")!.GetElementsByTagName("DigestValue", SignedXml.XmlDsigNamespaceUrl);
            for (var i = 0; i < digestValues.Count; i++)
            {
                digestValues[i]!.InnerText = Convert.ToBase64String(((Reference)digests.SignedInfo!.References[i]!).DigestValue);
            }

            // The signature value over the filled SignedInfo, as it stands in the document.
            var signedXml = new SignedXml(document);
            signedXml.LoadXml(signature);
            var description = (SignatureDescription)CryptoConfig.CreateFromName(signedXml.SignedInfo!.SignatureMethod!)!;
            var hash = description.CreateDigest()!;
            hash.ComputeHash(CanonicalSignedInfo(signature, signedXml.SignedInfo.CanonicalizationMethodObject));
            Child(signature, "SignatureValue")!.InnerText =
                Convert.ToBase64String(description.CreateFormatter(key).CreateSignature(hash));

            Signers = new CAPICOM.Signers(new[] { new CAPICOM.Signer(certificate) });
            return document.OuterXml;
        }

        /// <summary>
        /// Checks the signatures (the one XPath selects, else all) against the certificates they
        /// carry; throws when one does not match.
        /// </summary>
        public void Verify(string SignedMessage, string XPath = "")
        {
            GostXmlDsig.Register();
            var document = Load(SignedMessage);
            var signatures = SelectSignatures(document, XPath);
            if (signatures.Count == 0)
            {
                throw new COMException("The document has no signature", GostAlgorithms.BadSignature);
            }

            var signers = new List<CAPICOM.Signer>();
            foreach (var signature in signatures)
            {
                var signedXml = new SignedXml(document);
                signedXml.LoadXml(signature);
                var x509 = signedXml.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates!.Cast<X509Certificate2>()).FirstOrDefault()
                           ?? throw new COMException("The signature carries no certificate", GostAlgorithms.BadSignature);
                var certificate = new CAPICOM.Certificate(x509);
                if (!signedXml.CheckSignature(new GostKey(certificate.ToBouncyCastle().GetPublicKey())))
                {
                    throw new COMException("The XML signature is not valid", GostAlgorithms.BadSignature);
                }

                signers.Add(new CAPICOM.Signer(certificate));
            }

            Signers = new CAPICOM.Signers(signers);
        }

        private static XmlDocument Load(string xml)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            return document;
        }

        private static List<XmlElement> SelectSignatures(XmlDocument document, string xpath)
        {
            var namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            var scope = string.IsNullOrEmpty(xpath) ? document.DocumentElement : document.SelectSingleNode(xpath, namespaces);
            if (scope is XmlElement { LocalName: "Signature", NamespaceURI: SignedXml.XmlDsigNamespaceUrl } element)
            {
                return new List<XmlElement> { element };
            }

            return scope?.SelectNodes(".//ds:Signature", namespaces)?.Cast<XmlElement>().ToList() ?? new List<XmlElement>();
        }

        private static XmlElement? Child(XmlElement parent, string localName)
            => parent.ChildNodes.OfType<XmlElement>()
                .FirstOrDefault(e => e.LocalName == localName && e.NamespaceURI == SignedXml.XmlDsigNamespaceUrl);

        /// <summary>
        /// SignedInfo canonicalized as SignedXml does it when checking: alone in a document, with
        /// the namespaces declared on its ancestors.
        /// </summary>
        private static byte[] CanonicalSignedInfo(XmlElement signature, Transform canonicalization)
        {
            var signedInfo = Child(signature, "SignedInfo")!;
            var document = new XmlDocument { PreserveWhitespace = true };
            var copy = (XmlElement)document.AppendChild(document.ImportNode(signedInfo, true))!;
            for (var node = signedInfo.ParentNode; node is XmlElement ancestor; node = node.ParentNode)
            {
                foreach (XmlAttribute attribute in ancestor.Attributes)
                {
                    var isNamespace = attribute.Prefix == "xmlns" || (attribute.Prefix.Length == 0 && attribute.LocalName == "xmlns");
                    if (isNamespace && !copy.HasAttribute(attribute.Name))
                    {
                        copy.SetAttribute(attribute.Name, attribute.Value);
                    }
                }
            }

            canonicalization.LoadInput(document);
            using var output = (System.IO.Stream)canonicalization.GetOutput(typeof(System.IO.Stream));
            using var buffer = new System.IO.MemoryStream();
            output.CopyTo(buffer);
            return buffer.ToArray();
        }
    }
}
