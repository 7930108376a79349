using CYRIBEX.TransitAgent.Common.Interfaces;
using System.Reflection;

namespace CYRIBEX.TransitAgent.Gateway.Services.AppInfo;

public class AppInfoService : IAppInfoService
{
    public AppInfoService()
    {
        var version = typeof(AppInfoService)
            .Assembly.GetName().Version!;

        Version = version.ToString(3);
    }

    public string Version { get; }

    public string Title => "Gateway";
}
