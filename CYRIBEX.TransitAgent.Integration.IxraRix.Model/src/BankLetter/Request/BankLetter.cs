/*
 * Outgoing letter item for a bank letter package, with category, optional links to earlier or
 * related documents, subject, body and attachments. Date goes through OnlyDateDateTimeConverter,
 * so only year, month and day are written and any time of day is lost.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.JSON;
using System;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public class BankLetter
    {
        public string? Id { get; set; }
        public int? PreviousId { get; set; }
        public int CategoryId { get; set; }
        public int? LinkedDocumentId { get; set; }
        [JsonConverter(typeof(OnlyDateDateTimeConverter))]
        public DateTime Date { get; set; }
        public string? Subject { get; set; }
        public string? Body { get; set; }
        /// <summary>
        /// Plain attachments are referenced by id only, while GozAttachments carry whole objects.
        /// </summary>
        public int[]? AttachmentIds { get; set; }
        public IEnumerable<GozAttachment> GozAttachments { get; set; }
    }
}
