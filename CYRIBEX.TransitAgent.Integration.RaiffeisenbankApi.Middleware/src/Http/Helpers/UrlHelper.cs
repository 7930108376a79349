using System.Globalization;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Http.Helpers;

public static class UrlHelper
{
    /// <summary>
    /// Joins the base address and the path, and appends the arguments (nulls left out, values escaped) as the
    /// query string.
    /// </summary>
    public static Uri BuildUrl(string? baseUrl, string path, Dictionary<string, object>? args = null)
    {
        var url = (baseUrl ?? throw new ArgumentException("The bank address is not set")).TrimEnd('/') + "/" + path.TrimStart('/');
        var query = args?
            .Where(a => a.Value != null)
            .Select(a => Uri.EscapeDataString(a.Key) + "=" +
                         Uri.EscapeDataString(Convert.ToString(a.Value, CultureInfo.InvariantCulture) ?? string.Empty))
            .ToArray();

        return new Uri(query is { Length: > 0 } ? url + "?" + string.Join("&", query) : url);
    }
}
