namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;

/// <summary>
/// Mapped form of a loan contract for the main service; the identifier here is named
/// CreditContractId.
/// </summary>
public class CreditAgreement
{
  /// <summary>
  /// ID кредитного соглашения.
  /// </summary>
  public string? CreditContractId { get; set; }

  /// <summary>
  /// Номер соглашения.
  /// </summary>
  public string? ContractNumber { get; set; }
 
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
