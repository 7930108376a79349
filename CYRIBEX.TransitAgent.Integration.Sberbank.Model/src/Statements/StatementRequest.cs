/*
 * Asks for an account statement over a date range, with an optional creation time and a flag for
 * account block info.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

public sealed class StatementRequest
{
    public string AccountNumber { get; set; }

    public DateTime? CreateDateTime { get; set; }

    public DateTime StartRangeDate { get; set; }

    public DateTime EndRangeTime { get; set; }

    public bool UseAccountBlockInfo { get; set; }
}
