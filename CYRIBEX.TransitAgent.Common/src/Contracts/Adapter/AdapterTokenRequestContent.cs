/*
 * Carries a token string and an organization credentials ID.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterTokenRequestContent
    {
        public string Token { get; set; }
        public string OrganizationCredentialsId { get; set; }
    }
}
