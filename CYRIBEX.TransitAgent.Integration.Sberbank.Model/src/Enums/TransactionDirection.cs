/*
 * Debit or credit direction; the implicit values are DEBIT 0 and CREDIT 1.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

public enum TransactionDirection
{
  DEBIT,
  CREDIT
}
