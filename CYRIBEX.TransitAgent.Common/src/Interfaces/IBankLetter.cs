/*
 * Bank letter contract with mostly read-only members. Only four members have setters:
 * LinkedDocumentId, PreviousSourceId, Id and ConversationId. This lets code holding the interface
 * assign links and identifiers after the letter is built.
 */
using CYRIBEX.TransitAgent.Common.Contracts;
using CYRIBEX.TransitAgent.Common.Enums;
using System;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IBankLetter
    {
        string ReqOrLttrId { get; }
        DateTime CreateDateTime { get; }
        string OrganizationName { get; }
        string OrganizationNumber { get; }
        string BankBic { get; }
        string BankName { get; }
        string Subject { get; }
        string Text { get; }
        string Category { get; }
        string CategoryCode { get; }
        bool ResponseReq { get; }
        /// <summary>
        /// ResponseDate is a non-nullable DateTime, so a letter that needs no response still
        /// returns some date, possibly the default.
        /// </summary>
        DateTime ResponseDate { get; }

        BankLetterDirection Direction { get; }
        BankLetterType Type { get; }

        IEnumerable<AttachmentFile> Attachments { get; }

        string LinkedDocumentId { get; set; }

        string PreviousSourceId { get; set; }
        string Id { get; set; }
        string ConversationId { get; set; }
    }
}
