using Microsoft.Extensions.Localization;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Services.Configuration;
using CYRIBEX.TransitAgent.Common.Gateway;
using CYRIBEX.TransitAgent.Gateway.Database.Repositories;
using CYRIBEX.TransitAgent.Localization;

namespace CYRIBEX.TransitAgent.Gateway.Services.Configuration;

/// <summary>
/// Настройки шлюза: его порт, база данных, опрос адаптеров и папка логов; the settings other than the file
/// keys are kept in the gateway's "config" table.
/// </summary>
public class GatewayConfigService : ConfigurationServiceBase
{
    public GatewayConfigService()
        : base(Consts.GATEWAY_ID, "Шлюз", "Gateway", Array.Empty<string>(),
            config => new UnitOfWork(config.GetConnectionString()))
    {
    }

    protected override Dictionary<string, ConfigControl> CreateControls(IConfigBase config, IStringLocalizer<SharedLocalization> localizer)
    {
        var controls = base.CreateControls(config, localizer);
        controls.Remove("PROXY");
        controls.Remove("CLIENT");
        controls["PORTS"] = Group(localizer, "PORTS", Field(config, localizer, DefaultConfigKeys.GATEWAY_PORT, required: true));
        controls["MESSAGES"] = Group(localizer, "MESSAGES",
            Field(config, localizer, "REQUEST_MESSAGES_PERIOD_SEC"),
            Field(config, localizer, "REQUEST_MESSAGES_LIMIT"));
        return controls;
    }
}
