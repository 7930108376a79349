using System;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature.Serialization;

namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature
{
    /// <summary>
    /// Представляет структурированное поле ContentDigest.
    /// </summary>
    public class ContentDigestField : IStructuredField
    {
        private readonly HashAlgorithmName _hashAlgorithm;
        private readonly byte[] _value;

        /// <summary>
        /// Название заголовка структурированного поля.
        /// </summary>
        public string HeaderName => "Content-Digest";

        /// <summary>
        /// Инициализирует структурированное поле ContentDigest.
        /// </summary>
        /// <param name="value">Байты поля сообщения для вычисления дайджеста.</param>
        /// <param name="hashAlgorithm">Алгоритм хэширования.</param>
        public ContentDigestField(byte[] value, HashAlgorithmName hashAlgorithm = HashAlgorithmName.SHA512)
        {
            ArgumentNullException.ThrowIfNull(value, nameof(value));

            _value = value;
            _hashAlgorithm = hashAlgorithm;
        }

        /// <summary>
        /// Возвращает сериализованное значение структурированного поля ContentDigest.
        /// </summary>
        /// <returns></returns>
        public string GetHeaderValue() // ex. sha-512=:sha-512 calculated value:
        {
            // The digest covers the raw body bytes exactly as given, so the body must not be
            // re-encoded after this header is built.
            var hash = _value.ComputeHash(_hashAlgorithm);
            var value = Serializer.Base64(hash);
            // An algorithm other than SHA256 or SHA512 gives an empty name, producing a value like
            // "=:...:".
            return GetAlgorithmName() + "=" + value;
        }

        private string GetAlgorithmName()
            => _hashAlgorithm switch
            {
                HashAlgorithmName.SHA256 => "sha-256",
                HashAlgorithmName.SHA512 => "sha-512",
                _ => string.Empty
            };
    }
}
