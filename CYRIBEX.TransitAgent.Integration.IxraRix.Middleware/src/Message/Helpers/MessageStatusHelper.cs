/*
 * Builds a response entity that reports a processing status for a document. The document number,
 * bank status and message are packed into a CommonStatus stamped with local time and serialized to
 * a blob.
 */
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Common;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Helpers;

public static class MessageStatusHelper
{
    /// <summary>
    ///     Формирование статуса обработки
    /// </summary>
    public static ResponseMessageEntity CreateStatusResponse(
        string documentNumber,
        BankStatus bankStatus,
        string message)
    {
        var commonStatus = new CommonStatus
        {
            ParentDocumentNumber = documentNumber,
            CreateDateTime = DateTime.Now,
            BankStatus = bankStatus,
            Message = message
        };

        // The message type is RejectedDocumentSendingResult whatever bankStatus is passed, so a
        // caller passing a non-rejected status still gets a rejected-result message type.
        return new()
        {
            MessageType = RalmebexMessageType.RejectedDocumentSendingResult,
            Content = commonStatus.ToBlob()
        };
    }
}
