/*
 * Describes a payment counterparty by account, Bic, name, Inn, Kpp and reference number.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IContractorInfo
    {
        public string AccountNumber { get; set; }
        /// <summary>
        /// Nullable, so a contractor record may carry no payment date at all.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public string Bic { get; set; }
        public string Name { get; set; }
        public string Inn { get;  set; }
        public string Kpp { get;  set; }
        public string ReferenceNumber { get; set; }
    }
}
