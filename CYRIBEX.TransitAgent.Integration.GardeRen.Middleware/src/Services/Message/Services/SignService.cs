using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Services
{
    /// <summary>
    /// Builds the HTTP message signature headers of a signed call from the document's first signature, as the
    /// terminal sent it (none when the document carries no signature): Content-Digest (SHA-512 of the body), X-Signature-Input covering content-digest with the
    /// certificate serial number as keyid, and X-Signature.
    /// </summary>
    public class SignService : ISignService
    {
        private const string LABEL = "sig1";

        private const string CONTENT_DIGEST_COMPONENT = "content-digest";

        public ICollection<IStructuredField> PrepareSignFields(RequestMessageEntity requestMessage)
        {
            var sign = requestMessage.Signs.OrderBy(s => s.Number).FirstOrDefault();
            if (sign == null)
                return new List<IStructuredField>();

            var parameters = new SignatureParameters()
                .AddComponent(CONTENT_DIGEST_COMPONENT)
                .AddParameter(new SignatureParameterValue(SignatureParameterValue.KeyIdName, sign.CertificateSerialNumber ?? string.Empty));

            return new List<IStructuredField>
            {
                new ContentDigestField(requestMessage.Content ?? Array.Empty<byte>()),
                new SignatureInputField(LABEL, parameters),
                new SignatureField(LABEL, sign.Signature)
            };
        }
    }
}
