/*
 * Bank control statement info kind: Credit is 0, Trade is 1.
 */
namespace CYRIBEX.TransitAgent.Common.Contracts
{
    public enum BankControlStatementInfoType
    {
        Credit,
        Trade
    }
}
