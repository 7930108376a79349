/*
 * Letter received from the bank, with client and category ids, subject, body and optional
 * attachments. Unlike the outgoing BankLetter, its Id is a string and its timestamp goes through
 * DateTimeConverterUTCConverter, which keeps the time and writes it in UTC.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.JSON;
using System;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public class FromBankLetter
    {
        public string Id { get; set; }
        public string? PreviousSourceId { get; set; }
        public string ClientId { get; set; }
        public int CategoryId { get; set; }
        public string? CategoryName { get; set; }
        public int? LinkedDocumentId { get; set; }
        [JsonConverter(typeof(DateTimeConverterUTCConverter))] // "2024-09-06T12:20:12.123Z"
        public DateTime CreatedDateTime { get; set; }
        public string Subject { get; set; }
        public string? Body { get; set; }
        /// <summary>
        /// Both attachment lists are nullable, so readers have to handle null as well as empty.
        /// </summary>
        public IEnumerable<Attachment>? Attachments { get; set; }
        public IEnumerable<GozAttachment>? GozAttachments { get; set; }
    }
}
