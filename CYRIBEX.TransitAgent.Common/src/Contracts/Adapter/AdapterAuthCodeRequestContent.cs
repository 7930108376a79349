/*
 * Carries a single Query string for an auth-code request.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterAuthCodeRequestContent
    {
        public string Query { get; set; }
    }
}
