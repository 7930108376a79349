/*
 * Carries one exchange message as raw bytes, tagged with a RalmebexMessageType, a document number
 * and a user hash.
 */
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Adapter
{
    public class RalmebexExchangeMessage
    {
        public string DocumentNumber { get; set; }

        public RalmebexMessageType MessageType { get; set; }

        public string UserHash { get; set; }

        public byte[] MessageContent { get; set; }
    }
}
