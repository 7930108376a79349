/*
 * Categories numbered 1 to 9, so a zero value matches no category.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum DocumentCategory
    {
        GENERIC = 1,
        PAYMENT = 2,
        CAMT = 3,
        BANKLETTER = 4,
        DEPOSIT = 5,
        SPFS = 6,
        BankStatement = 7,
        LetterFromBank = 8,
        Common = 9,
    }
}
