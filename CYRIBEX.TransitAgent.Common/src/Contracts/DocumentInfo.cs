/*
 * Plain settable IDocumentInfo implementation identifying a document by number, account, creation
 * time, category and type. Category has no zero member, so an unset instance holds an undefined
 * value.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Interfaces;

using System;

namespace CYRIBEX.TransitAgent.Common.Contracts
{
    public class DocumentInfo : IDocumentInfo
    {
        public string DocumentNumber { get; set; }
        public string AccountNumber { get; set; }
        public DateTime CreateDateTime { get; set; }
        public DocumentCategory Category { get; set; }
        public DocumentType DocumentType { get; set; }
    }
}
