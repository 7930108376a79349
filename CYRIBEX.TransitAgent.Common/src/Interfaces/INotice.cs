/*
 * Describes a notice of funds on a transit account: bank, branch, currency, amount, external id,
 * number and dates. All three dates and DocSum are nullable, so any of them may be absent.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface INotice
    {
        public string BankName { get; set; }

        public string Bic { get; set; }

        public string BranchName { get; set; }

        public string CurrencyName { get; set; }

        public DateTime? Date { get; set; }

        public DateTime? DateReceipt { get; set; }

        public decimal? DocSum { get; set; }

        public string ExternalId { get; set; }

        public string Number { get; set; }

        public DateTime? TransferDate { get; set; }

        public string TransitAccountNumber { get; set; }
    }
}
