/*
 * Attachment file infos returned for a parent document number.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Files
{
    public class AttachmentsResponse
    {
        public string ParentDocumentNumber { get; set; }
        public AttachmentFileInfo[] Attachments { get; set; }
    }
}
