/*
 * Abstract base for GOST cryptography services: derived classes supply certificate lookup,
 * encryption, signing, verification and hex hashing, while this class adds shared helpers built on
 * them. ComputeSignatureParameters turns a certificate's public-key algorithm OID into
 * XML-signature and digest URIs, and GetFileHash converts the hex digest from GetHexFileHash into
 * Base64. GetDate and EnsureIfQueryCorrect give subclasses date parsing and query validation.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Text.RegularExpressions;

using Newtonsoft.Json;


namespace CYRIBEX.TransitAgent.Security.CryptoPro
{
    public abstract class CryptoProService : ICryptographyService
    {
        public const string SignAlgGost3410_2012_256 =
            @"urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256";
        public const string DigestAlgGost3410_2012_256 =
            @"urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-256";
        public const string SignAlgGost3410_2012_512 =
            @"urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512";
        public const string DigestAlgGost3410_2012_512 =
            @"urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-512";
        public const string SignAlgGost3411 =
            @"urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411";
        public const string DigestAlgGost3411 =
            @"urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411";

        protected const string PrivateKeyValidDatesOid = "2.5.29.16";
        /// <summary>
        /// Captures an eight-digit date group and a six-digit time group that must be followed
        /// directly by Z within one word.
        /// </summary>
        protected const string PrivateKeyValidDatesPattern =
            @"\b([0-9]{4}[0-9]{2}[0-9]{2})([0-9]{2}[0-9]{2}[0-9]{2})Z\b";
        protected const string UtcDatePattern = @"\b([0-9]{4})([0-9]{2})([0-9]{2})\b";
        protected const string IncorrectOidValueMessage = "Incorrect value of OID 2.5.29.16";
        protected const string IncorrectUtcFormatMessage = "Incorrect UTC date format";
        protected const string FailedGetValidDatesMessage = "Failed to get private key valid dates";

        public abstract ICertificateContent FindCertificate(ICertificateInfo query);

        public abstract List<ICertificateContent> ListAvailableCertificates(ICertificateInfo query);

        public abstract string Encrypt(string data, params ICertificateInfo[] queries);

        public abstract string Decrypt(string data, ICertificateInfo? query = null);

        public abstract string CreateSign(string data, ICertificateInfo query, string? signature = null, string? pin = null,
            bool transportSigning = false);

        public abstract string SignXml(SignXmlArguments signXmlArguments, string pinCode);

        public abstract (bool isValid, string[] serialNumberSigners) VerifyXml(XDocument xml, string xpath = "");

        public abstract (bool isValid, string[] serialNumberSigners) VerifySign(string sign, string dataToVerify);

        public abstract string GetHexFileHash(byte[] blob, DigestAlgorithm algorithm = DigestAlgorithm.Gost_34_11_2012_512);

        /// <summary>
        /// Only the three OIDs below are recognised, each returning its matching pair of constants;
        /// for example 1.2.643.7.1.1.1.2 yields the 512-bit signature and digest URIs.
        /// </summary>
        public (string signatureAlgorithm, string digestAlgorithm) ComputeSignatureParameters(string publicKeyAlgorithm)
        {
            string signatureAlgorithm, digestAlgorithm;

            switch (publicKeyAlgorithm)
            {
                case "1.2.643.7.1.1.1.1":
                    signatureAlgorithm = SignAlgGost3410_2012_256;
                    digestAlgorithm = DigestAlgGost3410_2012_256;
                    break;

                case "1.2.643.7.1.1.1.2":
                    signatureAlgorithm = SignAlgGost3410_2012_512;
                    digestAlgorithm = DigestAlgGost3410_2012_512;
                    break;

                case "1.2.643.2.2.19":
                    signatureAlgorithm = SignAlgGost3411;
                    digestAlgorithm = DigestAlgGost3411;
                    break;

                // Any other value, including null, throws a plain Exception that names the value.
                default:
                    throw new Exception("Only GOST certificates are supported (" + publicKeyAlgorithm + ")");
            }

            return (signatureAlgorithm, digestAlgorithm);
        }

        public string GetFileHash(byte[] blob, DigestAlgorithm algorithm = DigestAlgorithm.Gost_34_11_2012_512)
        {
            // The hex digest must have even length; for example a digest "3F" becomes the byte 63
            // and then the Base64 text "Pw==".
            return Convert.ToBase64String(
                StringToByteArrayFastest(GetHexFileHash(blob: blob, algorithm: algorithm)));
        }

        public static int GetHexVal(char hex)
        {
            int val = hex;

            // Subtracts 48 for digits, 55 for upper-case letters and 87 for lower-case letters, so
            // '7' gives 7 and both 'B' (66) and 'b' (98) give 11.
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }

        protected static byte[] StringToByteArrayFastest(string hex)
        {
            // An odd length would leave a lone half-byte, so it throws before allocating.
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            var arr = new byte[hex.Length >> 1];

            for (var i = 0; i < hex.Length >> 1; ++i)
            {
                // Each byte takes its high nibble from the even-indexed character and its low
                // nibble from the next one; for "3F" at i = 0 that is (3 << 4) + 15 = 63.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        protected void EnsureIfQueryCorrect(ICertificateInfo query)
        {
            // Throws only when the serial number is null or empty and the location is also null; a
            // query carrying just one of them passes.
            if (string.IsNullOrEmpty(query.SerialNumber) && query.CryptoProCertificateLocation == null)
                throw new Exception("Query not specified: both SerialNumber and CryptoProCertificateLocation " +
                                    "must be not-null");
        }

        protected DateTime GetDate(string dateString)
        {
            MatchCollection datesMatches = Regex.Matches(dateString, UtcDatePattern);
            // Only the first eight-digit word in the string is used, split into year, month and
            // day groups; a string with no such word throws ArgumentException.
            if (datesMatches.Count == 0 || datesMatches[0].Groups.Count != 4)
            {
                throw new ArgumentException(IncorrectUtcFormatMessage);
            }

            // The groups are rejoined with hyphens in year-month-day order before parsing, so an
            // impossible month or day makes DateTime.Parse throw FormatException.
            return DateTime.Parse($"{datesMatches[0].Groups[1].Value}-{datesMatches[0].Groups[2].Value}" +
                                  $"-{datesMatches[0].Groups[3].Value}");
        }
    }
}
