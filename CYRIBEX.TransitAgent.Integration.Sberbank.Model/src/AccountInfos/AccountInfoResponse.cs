namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.AccountInfos;

/// <summary>
/// Accounts listed for one territorial bank and session.
/// </summary>
public class AccountInfoResponse
{
  /// <summary>
  /// Код банка.
  /// </summary>
  public string? TerritorialBank { get; set; }
  
  /// <summary>
  /// Данные о счетах.
  /// </summary>
  public IEnumerable<AccountInfo>? Accounts { get; set; }
  
  /// <summary>
  /// Внутренний идентификатор сессии.
  /// </summary>
  public string? UserHash { get; set; }
}
