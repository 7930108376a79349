/*
 * Wraps a server timestamp as a 64-bit integer.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class ServerTimestampContent
    {
        public long Timestamp { get; set; }
    }
}
