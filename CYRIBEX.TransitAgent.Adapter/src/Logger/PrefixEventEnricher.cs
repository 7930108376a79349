/*
 * Adds a Prefix property holding the last dot-separated part of SourceContext in brackets, so
 * "A.B.Service" gives "[Service] "; with no SourceContext the text is empty. The {Prefix} slot of
 * the output templates shows it.
 */
using Serilog.Core;
using Serilog.Events;

namespace CYRIBEX.TransitAgent.Adapter.Logger
{
    public sealed class PrefixEventEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var prefix = string.Empty;

            if (logEvent.Properties.TryGetValue("SourceContext", out var sourceContext))
            {
                var parts = ((ScalarValue)sourceContext).Value.ToString().Split('.');

                prefix = $"[{parts[^1]}] ";
            }

            logEvent.AddOrUpdateProperty(new LogEventProperty(
                name: "Prefix",
                value: new ScalarValue(prefix)));
        }
    }
}
