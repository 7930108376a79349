/*
 * Attachment data: file name, hash string and file bytes.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IAttachmentHash
    {
        string FileName { get; }
        string Hash { get; }
        byte[] Blob { get; }
    }
}
