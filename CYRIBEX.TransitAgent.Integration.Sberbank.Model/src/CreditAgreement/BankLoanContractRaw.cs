using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;

/// <summary>
/// Сырой ответ получения данных по кредитному договору.
/// </summary>
public class BankLoanContractRaw
{
  /// <summary>
  /// ID кредитного соглашения.
  /// </summary>
  [JsonProperty("ContractId")]
  public string? ContractId { get; set; }

  /// <summary>
  /// Номер соглашения.
  /// </summary>
  [JsonProperty("contractNumber")]
  public string? ContractNumber { get; set; }

  /// <summary>
  /// Дата начала действия.
  /// </summary>
  [JsonProperty("beginDate")]
  public DateTime? BeginDate { get; set; }

  /// <summary>
  /// Условия обслуживания.
  /// </summary>
  [JsonProperty("conditionTreatment")]
  public string? ConditionTreatment { get; set; }

  /// <summary>
  /// Статус.
  /// </summary>
  [JsonProperty("contractStatus")]
  public string? ContractStatus { get; set; }
}
