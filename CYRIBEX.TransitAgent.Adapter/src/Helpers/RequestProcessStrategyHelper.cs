/*
 * Picks the strategy whose Type equals the requested type. It throws NotImplementedException when
 * none matches, and SingleOrDefault throws InvalidOperationException when several do.
 */
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    public static class RequestProcessStrategyHelper
    {
        public static IRequestProcessStrategy GetStrategy(this IEnumerable<IRequestProcessStrategy> strategies, 
            AdapterRequestType type)
        {
            return strategies.SingleOrDefault(strategy => strategy.Type == type)
                ?? throw new NotImplementedException($"Not found strategy with request type: \"{type}\"");
        }
    }
}
