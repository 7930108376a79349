/*
 * String and section helpers used to cut SWIFT text into blocks and to follow indexed labels
 * through the section tree.
 */
using System.Text.RegularExpressions;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters.Swift
{
    public static class SwiftMessageExtensions
    {
        /// <summary>
        /// "{1:ABC}{2:X}" with "{1:" and "}" gives "ABC". A missing start or end, or nothing in
        /// between, gives an empty string.
        /// </summary>
        public static string Between(this string value, string startValue, string endValue)
        {
            int startIndex = value.IndexOf(startValue);
            int endIndex = startIndex == -1 ? -1 : value.IndexOf(endValue, startIndex);
            if (startIndex == -1 || endIndex == -1)
                return string.Empty;

            int length = startIndex + startValue.Length;
            if (length >= endIndex)
                return string.Empty;

            return value.Substring(length, endIndex - length);
        }

        public static string TrimValue(this string value)
        {
            // Strips slashes, braces, spaces, hyphens and line breaks from both ends only.
            return value.Trim('/', '{', '}', ' ', '-', '\n', '\r');
        }

        public static string ClearIndex(this string value)
        {
            // Removes every index bracket in the name, and only the brackets with their contents.
            var re = new Regex(@"\[.*?\]", RegexOptions.None);
            return re.Replace(value, string.Empty);
        }

        /// <summary>
        /// A null array, or an index past its end, gives null.
        /// </summary>
        public static Section ApplyIndex(this Section[] sections, int index)
        {
            if (index >= sections?.Length)
                return null;

            return sections?[index];
        }
    }
}
