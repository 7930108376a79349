/*
 * One account block listed in a statement: type from the shared enum, optional dates and sum,
 * cause, initiator and tax authority code.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

public class AccountBlockInfo
{
    public AccountBlockInfoType? Type { get; set; }

    public DateTime? BeginDate { get; set; }

    public int? BlockedQueues { get; set; }

    public string Cause { get; set; }

    public DateTime? EndDate { get; set; }

    public string Initiator { get; set; }

    public decimal? Sum { get; set; }

    public string TaxAuthorityCode { get; set; }
}
