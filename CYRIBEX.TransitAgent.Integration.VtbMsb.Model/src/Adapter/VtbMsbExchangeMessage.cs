/*
 * Holds one exchanged message: its document number, message type, user hash and raw content bytes.
 * The type starts as UnknownType until it is set.
 */
namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Adapter
{
    public class VtbMsbExchangeMessage
    {
        public string? DocumentNumber { get; set; }
        public VtbMsbMessageType MessageType { get; set; } = VtbMsbMessageType.UnknownType;
        public string? UserHash { get; set; }
        public byte[]? MessageContent { get; set; }
    }
}
