/*
 * Carries one message exchanged with the bank: its document number, its RaiffeisenMessageType, the
 * hash of the user it belongs to, and its raw content as bytes.
 */
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Adapter
{
    public class RaiffeisenExchangeMessage
    {
        public string DocumentNumber { get; set; }

        public RaiffeisenMessageType MessageType { get; set; }

        public string UserHash { get; set; }

        public byte[] MessageContent { get; set; }
    }
}
