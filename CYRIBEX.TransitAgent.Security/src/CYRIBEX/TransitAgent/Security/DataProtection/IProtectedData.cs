using System.Security.Cryptography;

namespace CYRIBEX.TransitAgent.Security.DataProtection;

/// <summary>
/// Описывает интерфейс шифрования
/// </summary>
internal interface IProtectedData
{
    /// <summary>
    /// Зашифровать данные
    /// </summary>
    /// <param name="userData">Входной поток данных</param>
    /// <param name="optionalEntropy">Опциональная энтропия</param>
    /// <param name="scope">Область видимости для данных DPAPI</param>
    /// <returns>Вернет поток зашифрированных данных</returns>
    byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope);
    /// <summary>
    /// Расшифровать данные
    /// </summary>
    /// <param name="encryptedData">Зашифрованные данных</param>
    /// <param name="optionalEntropy">Опциональная энтропия</param>
    /// <param name="scope">Область видимости для данных DPAPI</param>
    /// <returns>Вернет поток расшифрованных данных</returns>
    byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope);
}
