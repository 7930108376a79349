/*
 * Extends the shared status request content, typed by RaiffeisenMessageType, with the external id
 * of the package whose status is asked for.
 */
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Adapter.Requests
{
    public class MessageStatusRequestContent : MessageStatusRequestContentBase<RaiffeisenMessageType>
    {
        public string PackageExternalId { get; set; }
    }
}
