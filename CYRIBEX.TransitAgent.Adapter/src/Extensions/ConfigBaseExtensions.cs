using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Common.Extensions;

namespace CYRIBEX.TransitAgent.Adapter.Extensions;

public static class ConfigBaseExtensions
{
    private static readonly TimeSpan DefaultRequestPeriod = TimeSpan.FromSeconds(60);

    /// <summary>
    /// The wait before the n-th repeat of a status request: the n-th of STATUS_REQUEST_PERIODS (a JSON array of
    /// seconds; the last one repeats), 60 s when unset.
    /// </summary>
    public static TimeSpan StatusRequestPeriod(this IConfigBase config, int count)
    {
        var json = config[DefaultConfigKeys.STATUS_REQUEST_PERIODS];
        var periods = string.IsNullOrWhiteSpace(json) ? Array.Empty<int>() : json.ToModel<int[]>();
        return periods.Length == 0
            ? DefaultRequestPeriod
            : TimeSpan.FromSeconds(periods[Math.Min(count, periods.Length) - 1]);
    }
}
