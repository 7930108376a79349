/*
 * Carries a client ID, a primary token and a signature string together.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterPrimaryTokenSignatureContent
    {
        public string ClientId { get; set; }
        public string PrimaryToken { get; set; }
        public string Signature { get; set; }
    }
}
