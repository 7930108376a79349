/*
 * Document subtypes numbered from 1, so the default value 0 has no name.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Enums;

public enum UploadSubType
{
  DealPassCon138I = 1,
  DealPassCred138I = 2,
  CurrDeallnq_138I = 3,
  PayDocCur = 4,
  DebtRegistry = 5,
  GenericLetterToBank = 6,
  ConfDocInq_138I = 7,
  /// <summary>
  /// Values are implicit from here: this is 8, and the following members run up to
  /// InternalControlStatement at 12.
  /// </summary>
  CurrencyOperationDetails,
	ContractChangeApplication,
	ContractCloseApplication,
  CCMessageToBank,
  InternalControlStatement
}
