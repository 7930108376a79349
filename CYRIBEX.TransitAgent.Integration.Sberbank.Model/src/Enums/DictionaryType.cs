/*
 * Numbering is implicit, from BIC at 0 to GenericLetterType at 15, so inserting a member shifts
 * every later value.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

public enum DictionaryType
{
  BIC,
  ClearingStructure,
  Country,
  CurDict,
  DirType,
  Instruction23,
  KeyWord70,
  KeyWord72,
  KeyWord77B,
  MzpCardType,
  ResidDict,
  SalType,
  SwiftBic,
  Templ70,
  VOCodes,
  GenericLetterType
}
