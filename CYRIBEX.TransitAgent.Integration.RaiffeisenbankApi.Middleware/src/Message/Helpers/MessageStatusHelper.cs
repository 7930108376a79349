/*
 * Wraps a CommonStatus, tied to the parent document number and carrying the given bank status and
 * message, into a Status response entity whose content comes from ToBlob.
 */
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Common;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Helpers;

public static class MessageStatusHelper
{
    public static ResponseMessageEntity CreateStatusResponse(
	    string documentNumber, BankStatus bankStatus, string message)
    {
	    // CreateDateTime is taken from DateTime.Now, so it is the machine's local time, not UTC.
	    var statusResponse = new CommonStatus
	    {
		    ParentDocumentNumber = documentNumber,
		    CreateDateTime = DateTime.Now,
		    BankStatus = bankStatus,
		    Message = message
	    };
	    return new ResponseMessageEntity
	    {
		    MessageType = RaiffeisenMessageType.Status,
		    Content = statusResponse.ToBlob()
	    };
    }
}
