/*
 * Bundles a document's info with its raw content bytes, a parent document number and two flags,
 * one for module processing and one for account-info content.
 */
using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Common.Contracts
{
    public class MessageDocumentAggregate : IMessageDocumentAggregate
    {
        public IDocumentInfo DocumentInfo { get; set; }
        public bool InModuleProcessing { get; set; }
        public bool IsAccountInfos { get; set; }
        public string ParentDocumentNumber { get; set; }

        public byte[] Content { get; set; }
    }
}
