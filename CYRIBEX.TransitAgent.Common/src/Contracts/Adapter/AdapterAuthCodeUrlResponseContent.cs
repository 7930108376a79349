/*
 * Returns the auth-code URL as a single string.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterAuthCodeUrlResponseContent
    {
        public string Url { get; set; }
    }
}
