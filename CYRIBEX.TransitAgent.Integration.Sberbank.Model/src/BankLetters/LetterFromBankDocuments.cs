using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.BankLetters;

/// <summary>
/// Letters from the bank grouped under one parent document number.
/// </summary>
public class LetterFromBankDocuments
{
  /// <summary>
  /// Номер договора.
  /// </summary>
  public string? ParentDocumentNumber { get; set; }

  /// <summary>
  /// Письма из банка.
  /// </summary>
  public IEnumerable<LetterFromBankDoc>? Letters { get; set; }
}
