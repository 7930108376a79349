/*
 * Account statement for a date range: balances and turnovers in the account currency and in
 * rubles, the list of transactions and the account blocks.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

public sealed class Statement
{
    public string DocumentNumber { get; set; }

    /// <summary>
    /// Only CreateDateTime carries IsoDateTimeConverter, so Newtonsoft reads and writes it as an
    /// ISO 8601 string; the other dates use the serializer's default date handling.
    /// </summary>
    [JsonConverter(typeof(IsoDateTimeConverter))]
    public DateTime CreateDateTime { get; set; }

    public string AccountNumber { get; set; }

    public DateTime StartDateRange { get; set; }

    public DateTime EndDateRange { get; set; }

    public DateTime LastMovementDate { get; set; }

    public DateTime PrevOperationDate { get; set; }

    /// <summary>
    /// Each amount has a Rub twin; both are non-nullable decimals, so a missing value becomes zero.
    /// </summary>
    public decimal OpeningBalance { get; set; }

    public decimal OpeningBalanceRub { get; set; }

    public decimal ClosingBalance { get; set; }

    public decimal ClosingBalanceRub { get; set; }

    public decimal CreditTurnover { get; set; }

    public decimal CreditTurnoverRub { get; set; }

    public decimal DebitTurnover { get; set; }

    public decimal DebitTurnoverRub { get; set; }

    public List<Transaction> Transactions { get; set; }

    public List<AccountBlockInfo> AccountBlockInfo { get; set; }
}
