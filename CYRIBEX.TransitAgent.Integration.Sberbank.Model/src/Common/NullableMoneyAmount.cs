using System.Globalization;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

/// <summary>
/// Денежная сумма, допустимое пустое значение.
/// </summary>
public sealed class NullableMoneyAmount
{
  /// <summary>
  /// Наименование валюты
  /// </summary>
  public string? CurrencyName { get; set; }
  
  /// <summary>
  /// Код валюты
  /// </summary>
  public string? CurrencyCode { get; set; }
  
  /// <summary>
  /// Сумма
  /// </summary>
  public decimal? Amount { get; set; }

  /// <summary>
  /// Returns null rather than an empty string when Amount is null.
  /// </summary>
  public override string? ToString()
  {
    // Same format as MoneyAmount: 7.1 becomes "7.10".
    return Amount?.ToString("F", CultureInfo.InvariantCulture);
  }
}
