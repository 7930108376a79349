/*
 * Returns what follows the first '?', so "api/x?a=1" gives "a=1". Without a '?' the input comes
 * back whole, and blank input gives an empty string.
 */
namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    public static class QueryHelper
    {
        public static string GetQueryString(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return string.Empty;

            var indexOfMark = url.IndexOf('?');

            if (indexOfMark > -1)
                return url.Substring(indexOfMark + 1);

            return url;
        }
    }
}
