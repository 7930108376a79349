/*
 * Carries the client ID for a primary token request.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterPrimaryTokenRequestContent
    {
        public string ClientId { get; set; }
    }
}
