/*
 * Typed attachment entry that points at a file by FileId, with an optional payment amount and
 * certificate details.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request
{
    public class GozAttachment
    {
        public int GozAttachmentType { get; set; }
        public string? Comment { get; set; }
        public decimal? ForPayment { get; set; }
        public CertificateInfo? CertificateInfo { get; set; }
        public long FileId { get; set; }
    }
}
