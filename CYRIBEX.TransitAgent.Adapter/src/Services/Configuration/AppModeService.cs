using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;

namespace CYRIBEX.TransitAgent.Adapter.Services.Configuration;

/// <summary>
/// The mode the program was started in; the host decides it on each (re)start.
/// </summary>
public class AppModeService : IAppModeService
{
    public AppModeService(bool configurationMode)
    {
        ConfigurationMode = configurationMode;
    }

    public bool ConfigurationMode { get; }
}
