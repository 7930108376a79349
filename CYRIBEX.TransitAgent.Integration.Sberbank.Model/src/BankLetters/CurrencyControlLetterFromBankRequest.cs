using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common.BankLetter;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.BankLetters;

/// <summary>
/// Same shape as LetterFromBankRequest, kept as its own type for currency control letters.
/// </summary>
public class CurrencyControlLetterFromBankRequest : IBankLetterFromBankRequest
{
  /// <summary>
  /// Начало диапазона поиска.
  /// </summary>
  public DateTime StartRangeDate { get; set; }
  
  /// <summary>
  /// Окончание диапазона поиска.
  /// </summary>
  public DateTime EndRangeTime { get; set; }
  
  /// <summary>
  /// Идентификаторы писем из БД.
  /// </summary>
  public IEnumerable<string>? HasLetterNumbers { get; set; }
}
