using System.Reflection;

namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    /// <summary>
    /// Класс методов хелперов для работы с ресурсами проекта
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// Метод получения двоичных данных из ресурса
        /// </summary>
        /// <typeparam name="T">Тип класса, для получения сборки подключенного ресурса проекта</typeparam>
        /// <param name="resourceName">Наименование ресурса для получения</param>
        public static byte[] GetBlob<T>(string resourceName)
        {
            if (string.IsNullOrWhiteSpace(resourceName))
            {
                throw new ArgumentNullException("resourceName", "Resource name cannot be empty or null");
            }

            var assembly = typeof(T).Assembly;
            // Matches by suffix, because manifest names carry the namespace. The first match wins
            // if several resources end with the same text.
            var fileName = assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(resourceName));

            // An unknown resource gives null, not an exception.
            if (fileName == null)
                return null;

            using (var stream = assembly.GetManifestResourceStream(fileName))
            {
                using (var reader = new BinaryReader(stream))
                    return reader.ReadBytes((int)stream.Length);
            }
        }
    }
}
