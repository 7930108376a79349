/*
 * Pairs an external identifier with raw response bytes; either may be null.
 */
namespace CYRIBEX.TransitAgent.Adapter.Contracts
{
    public class ResponseMessage
    {
        public string? ExternalId { get; set; }
        public byte[]? Content { get; set; }
    }
}
