/*
 * Status request content for Ralmebex message types, adding an ApiId to the shared base from the
 * common contracts.
 */
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Adapter.Requests
{
    public class MessageStatusRequestContent : MessageStatusRequestContentBase<RalmebexMessageType>
    {
        public string ApiId { get; set; }
    }
}
