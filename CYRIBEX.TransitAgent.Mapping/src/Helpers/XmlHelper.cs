using System.Text.RegularExpressions;

namespace CYRIBEX.TransitAgent.Mapping.Helpers
{
    public static class XmlHelper
    {
        /// <summary>
        /// Замена слэшей на func: для попадания в неймспейс
        /// </summary>
        /// <param name="path">Путь до элемента</param>
        /// <returns>Калиброванный для поиска через неймспейс путь</returns>
        public static string ReplaceNamespace(string path)
        {
            var matches = Regex.Matches(path, @"(\/)(?=[^\*\/])") ;
            if (matches.Count> 0)
            {
                int offset = 1;
                foreach (Match match in matches)
                {
                    path = path.Insert(match.Index+offset, $"ns:");
                    offset += 3;
                }
                return path;
            }
            // Only a path with no such '/' reaches this line, such as one ending in '/'.
            return path.Replace("/", "/ns:");
        }
    }
}
