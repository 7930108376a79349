/*
 * Currency contract kinds implicitly numbered 0 to 7, with Regular as the zero default.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum CurrencyContractType
    {
        Regular,
        Credit,
        FileSend,
        Close,
        AmendentRegular,
        AmendentCredit,
        PassportRegular,
        PassportCredit,
    }
}
