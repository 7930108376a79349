using System;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;

/// <summary>
/// Credit agreement attached to an adapter user.
/// </summary>
public class CreditAgreement
{
    /// <summary>
    /// Признак того, что договор является должным
    /// </summary>
    public bool IsMain { get; set; }

    /// <summary>
    /// Номер договора
    /// </summary>
    public string ContractNumber { get; set; }

    /// <summary>
    /// Null when no start date is given.
    /// </summary>
    public DateTime? ContractStartDate { get; set; }
}
