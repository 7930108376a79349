using System.Collections.Generic;
using System.Linq;
using CYRIBEX.TransitAgent.Common.Extensions;

namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature.Serialization
{
    internal static class Serializer
    {
        /// <summary>
        /// Выполняет сериализацию строки.
        /// </summary>
        /// <param name="source">Строка, которую нужно сериализовать.</param>
        /// <returns>Сериализованная строка.</returns>
        public static string String(string source)
        {
            // Null and whitespace-only strings both become "", so whitespace-only content is not
            // kept.
            if (string.IsNullOrWhiteSpace(source))
                return string.Empty.Wrap('"');

            // Backslashes are escaped before quotes. Doing it the other way round would double the
            // backslashes just added for quotes.
            return source
                .Replace("\\", "\\\\")
                .Replace("\"", "\\\"")
                .Wrap('"');
        }

        /// <summary>
        /// Выполняет сериализацию списка строк.
        /// </summary>
        /// <param name="source">Список строк, который нужно сериализовать.</param>
        /// <returns>Сериализованный список строк.</returns>
        public static string InnerList(ICollection<string> source) => source == null
            ? "()"
            : '(' + string.Join(" ", source.Select(x => String(x))) + ')';

        /// <summary>
        /// Выполняет сериализацию строки, закодированной в Base64.
        /// </summary>
        /// <param name="source">Строка, которую нужно сериализовать.</param>
        /// <returns>Сериализованная строка.</returns>
        public static string Base64(string source) => $":{source}:";
    }
}
