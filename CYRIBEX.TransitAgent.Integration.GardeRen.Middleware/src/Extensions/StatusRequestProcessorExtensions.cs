/*
 * Picks the one status processor registered for a message type.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Extensions
{
    public static class StatusRequestProcessorExtensions
    {
        public static IStatusRequestProcessor GetStatusStrategy(this IEnumerable<IStatusRequestProcessor> processors,
            BrasaTroMessageType type)
        {
            // No match throws NotImplementedException naming the type; two processors with the
            // same type make SingleOrDefault throw InvalidOperationException instead.
            return processors.SingleOrDefault(processor => processor.Type == type)
                ?? throw new NotImplementedException($"Not found status processor with message type: \"{type}\"");
        }
    }
}
