using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;

/// <summary>
/// Paging parameters and filters sent to the bank when listing loan contracts; property names in
/// JSON are fixed by the attributes.
/// </summary>
public class BankLoanContractsRequest
{
  [JsonProperty("pageNum")]
  public int PageNum { get; set; }

  [JsonProperty("pageSize")]
  public int PageSize { get; set; }

  /// <summary>
  /// Фильтр кредитных договоров по признаку УО.
  /// </summary>
  [JsonProperty("conditionTreatment")]
  public IEnumerable<string>? ConditionTreatment { get; set; }

  /// <summary>
  /// Фильтр кредитных договоров по признаку статуса («Продлен», «Закрыт»).
  /// </summary>
  [JsonProperty("contractStatus")]
  public string? ContractStatus { get; set; }
}
