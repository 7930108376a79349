using System;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature.Serialization;

namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature
{
    /// <summary>
    /// Представляет один из параметров подписи.
    /// </summary>
    public class SignatureParameterValue
    {
        /// <summary>
        /// Название параметра keyId, для же служебные параметры в конце по типу alg
        /// </summary>
        public const string KeyIdName = "keyid";
        
        /// <summary>
        /// Название параметра подписи.
        /// </summary>
        internal string Name { get; init; }

        /// <summary>
        /// Значение параметра подписи.
        /// </summary>
        internal string Value { get; init; }

        /// <summary>
        /// Инициализирует параметр подписи.
        /// </summary>
        /// <param name="name">Имя параметра</param>
        /// <param name="value">Значение параметра</param>
        public SignatureParameterValue(string name, string value)
        {
            ArgumentNullException.ThrowIfNull(name, nameof(name));
            ArgumentNullException.ThrowIfNull(value, nameof(value));
            
            Name = name;
            Value = value;
        }
        
        /// <summary>
        /// Выполняет сериализацию параметра в строку в формате ХТТП структурированных полей.
        /// </summary>
        /// <returns>Строковое представление в формате "имя_параметра"=*bsf-string*</returns>
        public string Serialize() => Name + '=' + Serializer.String(Value);
    }
}
