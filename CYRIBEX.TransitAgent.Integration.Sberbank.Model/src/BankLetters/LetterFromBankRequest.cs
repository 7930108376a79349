/*
 * Letter search criteria: a date window and the letter numbers already held, exposed through
 * IBankLetterFromBankRequest with settable properties.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common.BankLetter;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.BankLetters;

public class LetterFromBankRequest : IBankLetterFromBankRequest
{
  public DateTime StartRangeDate { get; set; }
  public DateTime EndRangeTime { get; set; }
  public IEnumerable<string>? HasLetterNumbers { get; set; }
}
