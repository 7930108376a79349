/*
 * Identifies a document by number, account, creation time, category and type; both enums come from
 * Common.Enums.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IDocumentInfo
    {
        public string DocumentNumber { get; set; }
        public string AccountNumber { get; set; }   
        public DateTime CreateDateTime { get; set; }
        public DocumentCategory Category { get; set; }
        public DocumentType DocumentType { get; set; }
    }
}
