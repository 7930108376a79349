/*
 * Holds the identifiers and account number used to query a payment status; every one of them is
 * nullable.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IPaymentStatusRequest
    {
        public string? MsgId { get; set; }
        public string? PmtInfId { get; set; }
        public string? InstrId { get; set; }
        public string? AccountNumber { get; set; }
    }
}
