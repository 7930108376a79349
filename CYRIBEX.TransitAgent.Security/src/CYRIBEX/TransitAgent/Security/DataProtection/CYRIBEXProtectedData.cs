using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace CYRIBEX.TransitAgent.Security.DataProtection
{
    public static class CYRIBEXProtectedData
    {
        /// <summary>
        /// Windows uses DPAPI; other platforms use the ASP.NET Core Data Protection counterpart.
        /// </summary>
        private static readonly IProtectedData _protectedData = OperatingSystem.IsWindows()
            ? new ProtectedDataWindows()
            : new ProtectedDataLinux();
        
        /// <summary>
        /// Шифрует данные в памяти с помощью заданного пространства имен и возвращает зашифрованную версию данных.
        /// </summary>
        /// <param name="userData">Массив байтов, содержащий данные для шифрования.</param>
        /// <param name="optionalEntropy">Дополнительный массив байтов для использования в алгоритме шифрования, или значение NULL, если дополнительный массив байтов не используется.</param>
        /// <param name="scope">Перечисление DataProtectionScope, определяющее область действия данных для шифрования и расшифровки.</param>
        /// <returns>Массив байтов, представляющий зашифрованную версию данных</returns>
        public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope) 
        {
            // The same entropy and scope must be passed to Unprotect, or decryption fails.
            return _protectedData.Protect(userData, optionalEntropy, scope);
        }
        
        /// <summary>
        /// Расшифровывает данные в памяти с помощью заданного пространства имен и, возвращает расшифрованную версию данных.
        /// </summary>
        /// <param name="encryptedData">Массив байтов, содержащий данные для расшифровки.</param>
        /// <param name="optionalEntropy">Дополнительный массив байтов для использования в алгоритме дешифрования, или значение NULL, если дополнительный массив байтов не используется.</param>
        /// <param name="scope">Перечисление DataProtectionScope, определяющее область действия данных для шифрования и расшифровки.</param>
        /// <returns>Массив байтов, представляющий незашифрованную версию данных.</returns>
        public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope) 
        {
            return _protectedData.Unprotect(encryptedData, optionalEntropy, scope);
        }
    }
}
