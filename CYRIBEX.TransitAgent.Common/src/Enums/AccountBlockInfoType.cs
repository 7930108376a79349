/*
 * Account block info kinds numbered from 1, so a default zero value matches no member.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum AccountBlockInfoType
    {
        Queues = 1,
        SumQueues = 2,
        Sums = 3
    }
}
