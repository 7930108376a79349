/*
 * Wraps a sequence of CreditAgreement items with the session UserHash; either may be null.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;

public class CreditAgreementResponse
{
  public IEnumerable<CreditAgreement>? CreditAgreements { get; set; }

  /// <summary>
  /// Идентификатор сессии.
  /// </summary>
  public string? UserHash { get; set; }
}
