/*
 * Status-request content keyed by the integration's message type enum, adding an optional record
 * id.
 */
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;

namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Adapter
{
    public class MessageStatusRequestContent
        : MessageStatusRequestContentBase<VtbMsbMessageType>
    {
        public string? RecordId { get; set; }
    }
}
