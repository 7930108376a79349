/*
 * Implicit numbering means inserting a member shifts every later value, including None at 12 and
 * CurrencyControl at 13.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum BankLetterType
    {
        DEFAULT,
        CANCEL,
        PAYROLL,
        REQUEST,
        LIST,
        SINGLE_REQUEST,
        VBK_REQUEST,
        VBK_RESPONSE,
        CURRENCY,
        CURRENCY_REQUEST,
        CURRENCY_CONTROLLER_MESSAGE,
        FROM_CURRENCY_CONTROLLER_MESSAGE,
        None,
        CurrencyControl
    }
}
