using System;
using System.Security.Cryptography;
using System.Text;

namespace CYRIBEX.TransitAgent.Common.Extensions;

public static class HashDataHelper
{
    /// <summary>
    /// Вычисление хэш-значения по заданному типу алгоритма хэширования
    /// </summary>
    /// <param name="data">Данные в виде массива байт</param>
    /// <param name="algorithmName">Тип алгоритма</param>
    /// <returns>Хэш-значение в формате base64</returns>
    public static string ComputeHash(this byte[] data, HashAlgorithmName algorithmName)
    {
        using HashAlgorithm hashAlgorithm = algorithmName switch
        {
            HashAlgorithmName.MD5 => MD5.Create(),
            HashAlgorithmName.SHA1 => SHA1.Create(),
            HashAlgorithmName.SHA256 => SHA256.Create(),
            HashAlgorithmName.SHA384 => SHA384.Create(),
            HashAlgorithmName.SHA512 => SHA512.Create(),
            _ => throw new NotImplementedException()
        };
        // The instance is disposed at the end of the method through the using declaration.
        var hashValue = hashAlgorithm.ComputeHash(data);
        return Convert.ToBase64String(hashValue);
    }

    /// <summary>
    /// Вычисление хэш-значения по заданному типу алгоритма хэширования
    /// </summary>
    /// <param name="text">Данные в текстовом формате</param>
    /// <param name="encoding">Кодировка</param>
    /// <param name="algorithmName">Тип алгоритма</param>
    /// <returns>Хэш-значение в формате base64</returns>
    public static string ComputeHash(string text, Encoding encoding, HashAlgorithmName algorithmName)
    {
        // The same text gives different hashes under different encodings, so both sides must use
        // the same encoding.
        return ComputeHash(encoding.GetBytes(text), algorithmName);
    }
}
