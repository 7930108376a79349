/*
 * Builds a Serilog ILogger; both the settings and the isolated flag are optional.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using Serilog;

namespace CYRIBEX.TransitAgent.Adapter.Interfaces.Logger
{
    public interface ILoggerConfigurator
    {
        ILogger Configure(IConfigBase? config = null, bool isolated = false);
    }
}
