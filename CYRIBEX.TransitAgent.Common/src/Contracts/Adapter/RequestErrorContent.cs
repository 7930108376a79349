/*
 * Error reply body: message text plus an error code.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class RequestErrorContent
    {
        public string Error { get; set; }
        public string ErrorCode { get; set; }
    }
}
