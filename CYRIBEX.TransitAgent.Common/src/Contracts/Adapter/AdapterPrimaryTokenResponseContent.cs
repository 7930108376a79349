/*
 * Primary token reply with certificate serial number, integer AuthMode, and whether authorization
 * completed on the server.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterPrimaryTokenResponseContent
    {
        public string PrimaryToken { get; set; }
        public string CertificateSerialNumber { get; set; }
        public int AuthMode { get; set; }
        public bool AuthorizedOnServer { get; set; }
    }
}
