/*
 * Contract for certificate lookup, data and XML signing, signature verification and encryption.
 * ICertificateInfo queries carry the per-provider details used to find certificates.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Security
{
    public interface ICryptographyService
    {
        /// <inheritdoc cref="ICertificateContent"/>
        ICertificateContent FindCertificate(ICertificateInfo query);

        /// <inheritdoc cref="ICertificateContent"/>
        List<ICertificateContent> ListAvailableCertificates(ICertificateInfo query);

        /// <summary>
        /// The optional signature, pin and transportSigning parameters default to null, null and
        /// false, so callers may leave them out.
        /// </summary>
        string CreateSign(string data, ICertificateInfo query, string signature = null, string pin = null, bool transportSigning = false);

        /// <summary>
        /// The PIN is passed separately from the signing arguments.
        /// </summary>
        string SignXml(SignXmlArguments signXmlArguments, string pinCode);

        (bool isValid, string[] serialNumberSigners) VerifyXml(XDocument xml, string xpath = "");

        /// <param name="dataToVerify">Данные для проверки</param>
        /// <param name="sign">Подпись для проверки</param>
        /// <returns>Признак подписи и серийные номера подписинтов, удовлетворяющих подписи</returns>
        (bool isValid, string[] serialNumberSigners) VerifySign(string sign, string dataToVerify);

        (string signatureAlgorithm, string digestAlgorithm) ComputeSignatureParameters(string publicKeyAlgorithm);

        /// <summary>
        /// Because the parameter uses params, callers may list any number of recipient queries;
        /// passing none gives an empty array, not null.
        /// </summary>
        string Encrypt(string data, params ICertificateInfo[] queries);

        /// <summary>
        /// The query defaults to null, so callers may leave it out.
        /// </summary>
        string Decrypt(string data, ICertificateInfo query = null);
    }

}
