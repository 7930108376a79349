namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.AccountInfos;

/// <summary>
/// Account number together with its bank BIC.
/// </summary>
public sealed class AccountInfo
{
  /// <summary>
  /// Номер счета.
  /// </summary>
  public string? Number { get; set; }
  
  /// <summary>
  /// БИК счета.
  /// </summary>
  public string? Bic { get; set; }
}
