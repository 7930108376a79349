using System;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;

/// <summary>
/// Credit agreement attached to an adapter user; also the mapped form of a loan contract for the
/// main service, where the identifier is named CreditContractId.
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

    /// <summary>
    /// ID кредитного соглашения.
    /// </summary>
    public string? CreditContractId { get; set; }

    /// <summary>
    /// Дата начала действия.
    /// </summary>
    public DateTime? BeginDate { get; set; }

    /// <summary>
    /// Условия обслуживания.
    /// </summary>
    public string? ConditionTreatment { get; set; }

    /// <summary>
    /// Статус.
    /// </summary>
    public string? ContractStatus { get; set; }
}
