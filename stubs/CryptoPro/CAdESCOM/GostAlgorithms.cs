// Part of the managed stand-in for the provider's COM classes: the GOST algorithms the provider
// offers, done with BouncyCastle.
using System;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Security;

namespace CAdESCOM
{
    internal static class GostAlgorithms
    {
        /// <summary>NTE_BAD_SIGNATURE.</summary>
        internal const int BadSignature = unchecked((int)0x80090006);

        /// <summary>CERT_E_EXPIRED / NTE_... code the provider returns for an expired certificate.</summary>
        internal const int CertificateExpired = unchecked((int)0x80090010);

        /// <summary>
        /// The signature algorithm (BouncyCastle name) for a certificate's public key algorithm.
        /// </summary>
        internal static string SignatureAlgorithm(string publicKeyOid) => publicKeyOid switch
        {
            "1.2.643.7.1.1.1.1" => "GOST3411-2012-256WITHECGOST3410-2012-256",
            "1.2.643.7.1.1.1.2" => "GOST3411-2012-512WITHECGOST3410-2012-512",
            "1.2.643.2.2.19" => "GOST3411WITHECGOST3410",
            "1.2.840.113549.1.1.1" => "SHA256WITHRSA",
            "1.2.840.10045.2.1" => "SHA256WITHECDSA",
            _ => throw new COMException($"Public key algorithm {publicKeyOid} is not supported", unchecked((int)0x80090008))
        };

        /// <summary>
        /// The digest for a hash algorithm id: the GOST ids 100..102 of CPHashedData, or a CAPICOM id.
        /// </summary>
        internal static IDigest Digest(int algorithm) => algorithm switch
        {
            100 => new Gost3411Digest(),
            101 => new Gost3411_2012_256Digest(),
            102 => new Gost3411_2012_512Digest(),
            0 => new Sha1Digest(),
            3 => new MD5Digest(),
            4 => new Sha256Digest(),
            5 => new Sha384Digest(),
            6 => new Sha512Digest(),
            _ => throw new COMException($"Hash algorithm {algorithm} is not supported", unchecked((int)0x80090008))
        };

        internal static byte[] Hash(IDigest digest, byte[] data)
        {
            digest.BlockUpdate(data, 0, data.Length);
            var result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
            return result;
        }

        internal static byte[] Decode(string content, CADESCOM_CONTENT_ENCODING_TYPE encoding)
            => encoding == CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY
                ? Convert.FromBase64String(content)
                : System.Text.Encoding.Unicode.GetBytes(content);

        internal static string Encode(byte[] content, CADESCOM_CONTENT_ENCODING_TYPE encoding)
            => encoding == CADESCOM_CONTENT_ENCODING_TYPE.CADESCOM_BASE64_TO_BINARY
                ? Convert.ToBase64String(content)
                : System.Text.Encoding.Unicode.GetString(content);

        internal static string Encode(byte[] message, CAPICOM.CAPICOM_ENCODING_TYPE encoding)
            => encoding == CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BINARY
                ? new string(Array.ConvertAll(message, b => (char)b))
                : Convert.ToBase64String(message);

        internal static byte[] DecodeMessage(string message)
        {
            try
            {
                return Convert.FromBase64String(message);
            }
            catch (FormatException)
            {
                return Array.ConvertAll(message.ToCharArray(), c => (byte)c);
            }
        }

        internal static SecureRandom Random { get; } = new();
    }
}
