// Stand-in for the CAPICOM Certificate COM class: a certificate read from a store folder, with
// its private key kept in a PFX file whose key bag is encrypted under the key's PIN.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace CAPICOM
{
    public sealed class Certificate : ICertificate2
    {
        /// <summary>SCARD_W_WRONG_CHV: the PIN does not open the key.</summary>
        internal const int WrongPin = unchecked((int)0x8010006B);

        private readonly byte[]? _encryptedKey;
        private readonly byte[]? _plainKey;

        internal Certificate(X509Certificate2 x509, byte[]? encryptedKey = null, byte[]? plainKey = null)
        {
            X509 = x509;
            _encryptedKey = encryptedKey;
            _plainKey = plainKey;
        }

        internal X509Certificate2 X509 { get; }

        public string SerialNumber => X509.SerialNumber;

        public string SubjectName => X509.Subject;

        public string IssuerName => X509.Issuer;

        public DateTime ValidFromDate => X509.NotBefore;

        public DateTime ValidToDate => X509.NotAfter;

        public string Thumbprint => X509.Thumbprint;

        public bool HasPrivateKey() => _encryptedKey != null || _plainKey != null;

        public KeyUsage KeyUsage() => new(X509);

        public string Export(CAPICOM_ENCODING_TYPE EncodingType = CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64)
            => EncodingType == CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BINARY
                ? new string(X509.RawData.Select(b => (char)b).ToArray())
                : Convert.ToBase64String(X509.RawData, Base64FormattingOptions.InsertLineBreaks);

        public PublicKey PublicKey() => new(X509.PublicKey.Oid.Value!);

        /// <summary>
        /// The certificate as BouncyCastle reads it (GOST keys are not usable through .NET).
        /// </summary>
        internal Org.BouncyCastle.X509.X509Certificate ToBouncyCastle()
            => new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(X509.RawData);

        /// <summary>
        /// Opens the private key with the PIN (no PIN means the empty password).
        /// </summary>
        internal AsymmetricKeyParameter GetPrivateKey(string? pin)
        {
            if (_plainKey != null)
            {
                return PrivateKeyFactory.CreateKey(_plainKey);
            }

            if (_encryptedKey == null)
            {
                throw new COMException($"Certificate {SerialNumber} has no private key", unchecked((int)0x8009200B));
            }

            try
            {
                var info = Pkcs8PrivateKeyInfo.DecryptAndDecode((pin ?? string.Empty).AsSpan(), _encryptedKey, out _);
                return PrivateKeyFactory.CreateKey(info.Encode());
            }
            catch (CryptographicException e)
            {
                throw new COMException($"The PIN does not open the key of certificate {SerialNumber}: {e.Message}", WrongPin);
            }
        }

        /// <summary>
        /// Reads a certificate file of the store folder; files that are not certificates give null.
        /// A PFX holds one certificate (the first certificate bag) and its key: bags kept in clear
        /// or encrypted under the empty password are read, the key bag stays encrypted until signing.
        /// </summary>
        internal static Certificate? TryLoad(string path)
        {
            try
            {
                var extension = Path.GetExtension(path).ToLowerInvariant();
                if (extension is ".cer" or ".crt")
                {
                    return new Certificate(X509CertificateLoader.LoadCertificate(ReadDerOrPem(path)));
                }

                if (extension is not (".pfx" or ".p12"))
                {
                    return null;
                }

                var pfx = Pkcs12Info.Decode(File.ReadAllBytes(path), out _);
                X509Certificate2? x509 = null;
                byte[]? encryptedKey = null, plainKey = null;
                foreach (var safe in pfx.AuthenticatedSafe)
                {
                    if (safe.ConfidentialityMode == Pkcs12ConfidentialityMode.Password)
                    {
                        safe.Decrypt(string.Empty);
                    }

                    foreach (var bag in safe.GetBags())
                    {
                        switch (bag)
                        {
                            case Pkcs12CertBag certBag when x509 == null && certBag.IsX509Certificate:
                                x509 = certBag.GetCertificate();
                                break;
                            case Pkcs12ShroudedKeyBag shrouded:
                                encryptedKey = shrouded.EncryptedPkcs8PrivateKey.ToArray();
                                break;
                            case Pkcs12KeyBag keyBag:
                                plainKey = keyBag.Pkcs8PrivateKey.ToArray();
                                break;
                        }
                    }
                }

                return x509 == null ? null : new Certificate(x509, encryptedKey, plainKey);
            }
            catch (Exception e)
            {
                Serilog.Log.Warning(e, "Certificate file {Path} cannot be read", path);
                return null;
            }
        }

        private static byte[] ReadDerOrPem(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var text = System.Text.Encoding.ASCII.GetString(bytes);
            return text.Contains("-----BEGIN")
                ? Convert.FromBase64String(string.Concat(text.Split('\n').Where(l => !l.Contains('-')).Select(l => l.Trim())))
                : bytes;
        }

        void ICertificate.ReservedSlot1() { }
        void ICertificate2.ReservedSlot1() { }
        void ICertificate2.ReservedSlot2() { }
        void ICertificate2.ReservedSlot3() { }
        void ICertificate2.ReservedSlot4() { }
        void ICertificate2.ReservedSlot5() { }
        void ICertificate2.ReservedSlot6() { }
        void ICertificate2.ReservedSlot7() { }
        void ICertificate2.ReservedSlot8() { }
        void ICertificate2.ReservedSlot9() { }
        void ICertificate2.ReservedSlot10() { }
    }
}
