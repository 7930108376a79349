/*
 * Attachment request for a parent document, in which both fields may be null.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Files
{
    public class AttachmentsRequest
    {
        public string? ParentDocumentNumber { get; set; }
        public AttachmentFileInfo[]? Attachments {  get; set; }
    }
}
