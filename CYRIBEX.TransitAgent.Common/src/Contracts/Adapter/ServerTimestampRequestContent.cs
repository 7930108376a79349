/*
 * Requests the server timestamp on behalf of a user hash.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class ServerTimestampRequestContent
    {
        public string UserHash { get; set; }
    }
}
