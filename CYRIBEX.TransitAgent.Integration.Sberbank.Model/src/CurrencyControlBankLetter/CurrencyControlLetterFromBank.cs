/*
 * Carries one currency-control letter received from the bank. Every scalar field is a plain
 * string, including Date, so no date parsing happens here. Attachments come in two separate
 * shapes, an AttachmentFile collection and a BfAttachment sequence. RefExtId, RefExtType and
 * RootMsgId hold references to other messages as raw strings.
 */
using System.Collections.Generic;
using CYRIBEX.TransitAgent.Common.Contracts;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CurrencyControlBankLetter
{
    public class CurrencyControlLetterFromBank
    {
        public string Number { get; set; }

        public string Date { get; set; }

        public ICollection<AttachmentFile> Attachments { get; set; }

        public IEnumerable<BfAttachment> BfAttachments { get; set; }
        
        public string ExternalId { get; set; }
        
        public string Subject { get; set; }
        
        public string Text { get; set; }
        
        public string RefExtId { get; set; }
        
        public string RefExtType { get; set; }
        
        public string RootMsgId { get; set; }
    }
}
