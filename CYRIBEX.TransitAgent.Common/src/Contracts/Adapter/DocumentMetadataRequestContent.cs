/*
 * Requests metadata for one DocumentType on behalf of a user hash.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class DocumentMetadataRequestContent
    {
        public string UserHash { get; set; }

        public DocumentType DocumentType { get; set; }
    }
}
