/*
 * Groups a bank status with a message, a parent document number, a text status, a record id and an
 * error code. BankStatus stays UNKNOWN when it is not set.
 */
using CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Common
{
    public class CommonStatus
    {
        public BankStatus BankStatus { get; set; }
        
        public string? Message { get; set; }
        
        public string? ParentDocumentNumber { get; set; }
        
        public string? Status { get; set; }
        
        public string? RecordId { get; set; }
        
        public string? ErrorCode { get; set; }
    }
}
