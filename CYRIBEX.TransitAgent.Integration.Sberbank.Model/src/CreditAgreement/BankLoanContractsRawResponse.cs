using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;

/// <summary>
/// Сырой ответ получения данных по кредитному договору.
/// </summary>
public class BankLoanContractsRawResponse
{
  /// <summary>
  /// Список договоров.
  /// </summary>
  [JsonProperty("contracts")]
  public IEnumerable<BankLoanContractRaw>? Contracts { get; set; }
}
