/*
 * Plain settable record of one notice, exposed through the shared INotice interface; its dates and
 * document sum are nullable, so a missing value stays null instead of falling back to a default.
 */
using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Notices;

public class Notice : INotice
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
