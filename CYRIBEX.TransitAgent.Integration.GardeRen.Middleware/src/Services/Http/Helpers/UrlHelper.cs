using System.Globalization;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Helpers
{
    public static class UrlHelper
    {
        /// <summary>
        /// Joins the base address and the path, and appends the arguments (nulls left out) as the query string.
        /// </summary>
        public static string BuildUrl(string baseUrl, string path, Dictionary<string, object>? args)
        {
            var url = baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
            var query = args?
                .Where(a => a.Value != null)
                .Select(a => Uri.EscapeDataString(a.Key) + "=" +
                             Uri.EscapeDataString(Convert.ToString(a.Value, CultureInfo.InvariantCulture) ?? string.Empty))
                .ToArray();

            return query is { Length: > 0 } ? url + "?" + string.Join("&", query) : url;
        }
    }
}
