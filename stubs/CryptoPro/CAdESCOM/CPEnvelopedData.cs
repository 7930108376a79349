// Stand-in for the CAdESCOM CPEnvelopedData COM class: CMS enveloped data made for the
// recipients' certificates and opened with a private key from the store folders (BouncyCastle;
// RSA recipients by key transport, EC and GOST recipients by ephemeral-static ECDH with AES key wrap).
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace CAdESCOM
{
    public sealed class CPEnvelopedData : ICPEnvelopedData2
    {
        public string Content { get; set; } = string.Empty;

        public CADESCOM_CONTENT_ENCODING_TYPE ContentEncoding { get; set; }

        public CAPICOM.Recipients Recipients { get; } = new();

        public string Encrypt(CAPICOM.CAPICOM_ENCODING_TYPE EncodingType = CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64)
        {
            var generator = new CmsEnvelopedDataGenerator(GostAlgorithms.Random);
            foreach (var recipient in Recipients.Items)
            {
                var certificate = recipient.ToBouncyCastle();
                if (certificate.GetPublicKey() is ECPublicKeyParameters publicKey)
                {
                    var keyGenerator = new ECKeyPairGenerator("ECDH");
                    // The ephemeral key is an ECDH key on the recipient's curve (explicit parameters,
                    // as a GOST curve has no ECDH name).
                    var curve = publicKey.Parameters;
                    keyGenerator.Init(new ECKeyGenerationParameters(
                        new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H, curve.GetSeed()), GostAlgorithms.Random));
                    var ephemeral = keyGenerator.GenerateKeyPair();
                    generator.AddKeyAgreementRecipient(CmsEnvelopedGenerator.ECDHSha1Kdf, ephemeral.Private,
                        ephemeral.Public, certificate, CmsEnvelopedGenerator.Aes256Wrap);
                }
                else
                {
                    generator.AddKeyTransRecipient(certificate);
                }
            }

            var message = generator.Generate(
                new CmsProcessableByteArray(GostAlgorithms.Decode(Content, ContentEncoding)),
                CmsEnvelopedGenerator.Aes256Cbc);
            return GostAlgorithms.Encode(message.GetEncoded(), EncodingType);
        }

        /// <summary>
        /// Finds a recipient whose certificate and private key lie in a store folder and opens the
        /// message with that key.
        /// </summary>
        public void Decrypt(string EnvelopedMessage)
        {
            var message = new CmsEnvelopedData(GostAlgorithms.DecodeMessage(EnvelopedMessage));
            var candidates = CAPICOM.Store.AllWithPrivateKey();
            foreach (var recipient in message.GetRecipientInfos().GetRecipients())
            {
                var certificate = candidates.FirstOrDefault(c => recipient.RecipientID.Match(c.ToBouncyCastle()));
                if (certificate != null)
                {
                    var key = certificate.GetPrivateKey(null);
                    if (key is ECPrivateKeyParameters ec)
                    {
                        // The ECDH key of the GOST key, so that the originator's ECDH key is read
                        // on the same explicit curve.
                        var curve = ec.Parameters;
                        key = new ECPrivateKeyParameters("EC", ec.D,
                            new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H, curve.GetSeed()));
                    }

                    Content = GostAlgorithms.Encode(recipient.GetContent(key), ContentEncoding);
                    return;
                }
            }

            throw new COMException("No recipient's certificate with a private key was found", unchecked((int)0x8009100B));
        }
    }
}
