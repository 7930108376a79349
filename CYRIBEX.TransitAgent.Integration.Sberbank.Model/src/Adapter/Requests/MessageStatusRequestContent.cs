/*
 * Closes the shared status-request content base over SberbankMessageType and adds no members of
 * its own.
 */
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter.Requests;

public class MessageStatusRequestContent : MessageStatusRequestContentBase<SberbankMessageType>
{
  
}
