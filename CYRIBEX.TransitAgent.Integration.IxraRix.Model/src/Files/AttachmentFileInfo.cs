/*
 * Maps an attachment's transit id to an optional external id and file name.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Files
{
    public class AttachmentFileInfo
    {
        public int TransitId { get; set; }
        public string? ExternalId { get; set; }
        public string? FileName { get; set; }
    }
}
