using System;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature.Serialization;

namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature
{
    /// <summary>
    /// Представляет структурированное поле Signature.
    /// </summary>
    public class SignatureField : IStructuredField
    {
        private readonly string _label;
        private readonly string _signature;

        /// <summary>
        /// Название заголовка структурированного поля.
        /// </summary>
        public string HeaderName => "X-Signature";

        /// <summary>
        /// Инициализирует структурированное поле Signature.
        /// </summary>
        /// <param name="label">Метка.</param>
        /// <param name="signature">Подпись сообщения.</param>
        public SignatureField(string label, string signature)
        {
            ArgumentNullException.ThrowIfNull(label, nameof(label));
            ArgumentNullException.ThrowIfNull(signature, nameof(signature));

            _label = label;
            _signature = signature;
        }

        /// <summary>
        /// Возвращает сериализованное значение структурированного поля Signature.
        /// </summary>
        /// <returns></returns>
        public string GetHeaderValue() // ex. sig1=:fake signature:, где :fake signature: - длинное кодированное в base64 значение
            => _label + "=" + Serializer.Base64(_signature).ReplaceLineEndings(string.Empty);
    }
}
