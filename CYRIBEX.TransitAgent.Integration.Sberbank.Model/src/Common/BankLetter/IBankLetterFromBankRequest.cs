/*
 * Read-only letter search criteria, implemented by LetterFromBankRequest and
 * CurrencyControlLetterFromBankRequest.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common.BankLetter;

public interface IBankLetterFromBankRequest
{
  DateTime StartRangeDate { get; }
  DateTime EndRangeTime { get; }
  IEnumerable<string>? HasLetterNumbers { get; }
}
