/*
 * Carries the client ID for an auth-code URL request.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterAuthCodeUrlRequestContent
    {
        public string ClientId { get; set; }
    }
}
