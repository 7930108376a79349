/*
 * Request by external ID and reply holding a diagnostic file name and bytes.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterDocumentDiagnosticInfoRequest
    {
        public string ExternalId { get; set; }
    }

    public class AdapterDocumentDiagnosticInfoResponse
    {
        public string FileName { get; set; }
        public byte[] Blob { get; set; }

        /// <summary>
        /// False for a blank or whitespace FileName or a null Blob; an empty byte array still
        /// counts as a value.
        /// </summary>
        public bool HasValue => !string.IsNullOrWhiteSpace(FileName) && Blob != null;
    }
}
