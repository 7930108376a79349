using System.Globalization;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

/// <summary>
/// Денежная сумма.
/// </summary>
public sealed class MoneyAmount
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
  public decimal Amount { get; set; }

  /// <summary>
  /// Возвращает значение поля как строку с десятичной точкой как разделителем и видимыми в любом случае копейками.
  /// </summary>
  public string GetAmountString()
  {
    // "F" with the invariant culture gives two decimals and a dot: 1500 becomes "1500.00", 12.5
    // becomes "12.50".
    return Amount.ToString("F", CultureInfo.InvariantCulture);
  }
}
