/*
 * Letter direction; implicit values 0 and 1.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum BankLetterDirection
    {
        FROM_ORG_TO_BANK,
        FROM_BANK_TO_ORG,
    }
}
