// Stand-in for the CAdESCOM CadesSignedData COM class: CAdES-BES signing, co-signing and verifying
// of CMS signed data, done with BouncyCastle (GOST R 34.10-2012 and others).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Ess;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Utilities.Collections;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace CAdESCOM
{
    public sealed class CadesSignedData : ICPSignedData5
    {
        private CmsSignedData? _message;

        public string Content { get; set; } = string.Empty;

        public CADESCOM_CONTENT_ENCODING_TYPE ContentEncoding { get; set; }

        public CAPICOM.Signers Signers { get; private set; } = new(Array.Empty<CAPICOM.Signer>());

        /// <summary>
        /// CadesType is ignored, so every call makes a CAdES-BES signature, whereas CAdES-COM adds
        /// a signature time-stamp for CADESCOM_CADES_T and further validation data for the X Long
        /// types.
        /// </summary>
        public string SignCades(object Signer, CADESCOM_CADES_TYPE CadesType = CADESCOM_CADES_TYPE.CADESCOM_CADES_DEFAULT,
            bool bDetached = false, CAPICOM_ENCODING_TYPE EncodingType = CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64)
        {
            var generator = new CmsSignedDataGenerator();
            AddSigner(generator, (CPSigner)Signer);

            _message = generator.Generate(new CmsProcessableByteArray(Data), !bDetached);
            Signers = ReadSigners(_message);
            return GostAlgorithms.Encode(_message.GetEncoded(), (CAPICOM.CAPICOM_ENCODING_TYPE)EncodingType);
        }

        /// <summary>
        /// Adds a signer to the message loaded by VerifyCades; the result stays detached.
        /// </summary>
        public string CoSignCades(object Signer, CADESCOM_CADES_TYPE CadesType = CADESCOM_CADES_TYPE.CADESCOM_CADES_DEFAULT,
            CAPICOM_ENCODING_TYPE EncodingType = CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64)
        {
            var loaded = _message ?? throw new COMException("No signed message is loaded", unchecked((int)0x80004005));

            var generator = new CmsSignedDataGenerator();
            var certificate = AddSigner(generator, (CPSigner)Signer);
            var added = generator.Generate(new CmsProcessableByteArray(Data), false);

            var signers = loaded.GetSignerInfos().GetSigners().Concat(added.GetSignerInfos().GetSigners()).ToList();
            var certificates = loaded.GetCertificates().EnumerateMatches(null).ToList();
            if (!certificates.Contains(certificate))
            {
                certificates.Add(certificate);
            }

            var combined = CmsSignedData.ReplaceSigners(loaded, new SignerInformationStore(signers));
            _message = CmsSignedData.ReplaceCertificatesAndCrls(combined,
                CollectionUtilities.CreateStore(certificates), loaded.GetCrls(), null);
            Signers = ReadSigners(_message);
            return GostAlgorithms.Encode(_message.GetEncoded(), (CAPICOM.CAPICOM_ENCODING_TYPE)EncodingType);
        }

        /// <summary>
        /// Checks every signature of the message against its certificate and the content; throws
        /// when one does not match.
        /// </summary>
        public void VerifyCades(string SignedMessage, CADESCOM_CADES_TYPE CadesType = CADESCOM_CADES_TYPE.CADESCOM_CADES_DEFAULT,
            bool bDetached = false)
        {
            var bytes = GostAlgorithms.DecodeMessage(SignedMessage);
            var message = bDetached ? new CmsSignedData(new CmsProcessableByteArray(Data), bytes) : new CmsSignedData(bytes);
            if (!bDetached && message.SignedContent != null)
            {
                using var content = new System.IO.MemoryStream();
                message.SignedContent.Write(content);
                Content = GostAlgorithms.Encode(content.ToArray(), ContentEncoding);
            }

            var certificates = message.GetCertificates();
            foreach (var signer in message.GetSignerInfos().GetSigners())
            {
                var certificate = certificates.EnumerateMatches(signer.SignerID).FirstOrDefault()
                                  ?? throw new COMException("The signer's certificate is not in the message", unchecked((int)0x8009100E));
                bool valid;
                try
                {
                    // Each signature is checked only against the certificate carried in the
                    // message; CAdES-COM also builds and checks the signer's certificate chain,
                    // which this stub never does.
                    valid = signer.Verify(certificate);
                }
                catch (CmsException e)
                {
                    throw new COMException("The signature is not valid: " + e.Message, GostAlgorithms.BadSignature);
                }

                if (!valid)
                {
                    throw new COMException("The signature is not valid", GostAlgorithms.BadSignature);
                }
            }

            _message = message;
            Signers = ReadSigners(message);
        }

        private byte[] Data => GostAlgorithms.Decode(Content, ContentEncoding);

        /// <summary>
        /// CAdES-BES signer: signed attributes content type, message digest, signing time and the
        /// signing certificate reference (ESSCertIDv2).
        /// </summary>
        private static BcCertificate AddSigner(CmsSignedDataGenerator generator, CPSigner signer)
        {
            var certificate = (CAPICOM.Certificate)signer.Certificate;
            if (certificate.ValidToDate < DateTime.Now)
            {
                throw new COMException($"Certificate {certificate.SerialNumber} has expired", GostAlgorithms.CertificateExpired);
            }

            var key = certificate.GetPrivateKey(signer.KeyPin);
            var bcCertificate = certificate.ToBouncyCastle();

            var certId = new EssCertIDv2(
                Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA256", bcCertificate.GetEncoded()),
                new IssuerSerial(new GeneralNames(new GeneralName(bcCertificate.IssuerDN)), new DerInteger(bcCertificate.SerialNumber)));
            var attributes = new Dictionary<DerObjectIdentifier, object>
            {
                [PkcsObjectIdentifiers.IdAASigningCertificateV2] = new Org.BouncyCastle.Asn1.Cms.Attribute(
                    PkcsObjectIdentifiers.IdAASigningCertificateV2, new DerSet(new SigningCertificateV2(new[] { certId })))
            };

            generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder()
                .WithSignedAttributeGenerator(new DefaultSignedAttributeTableGenerator(new Org.BouncyCastle.Asn1.Cms.AttributeTable(attributes)))
                .Build(new Asn1SignatureFactory(GostAlgorithms.SignatureAlgorithm(certificate.X509.PublicKey.Oid.Value!), key),
                    bcCertificate));
            generator.AddCertificate(bcCertificate);
            return bcCertificate;
        }

        private static CAPICOM.Signers ReadSigners(CmsSignedData message)
        {
            var certificates = message.GetCertificates();
            return new CAPICOM.Signers(message.GetSignerInfos().GetSigners()
                .Select(s => certificates.EnumerateMatches(s.SignerID).FirstOrDefault())
                .Where(c => c != null)
                .Select(c => new CAPICOM.Signer(new CAPICOM.Certificate(
                    System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificate(c!.GetEncoded())))));
        }
    }
}
