using System;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature.Serialization;

namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature
{
    /// <summary>
    /// Представляет структурированное поле Signature-Input.
    /// </summary>
    public class SignatureInputField : IStructuredField
    {
        private readonly string _label;
        private readonly SignatureParameters _parameters;

        /// <summary>
        /// Название заголовка структурированного поля.
        /// </summary>
        public string HeaderName => "X-Signature-Input";

        /// <summary>
        /// Инициализирует структурированное поле Signature-Input.
        /// </summary>
        /// <param name="label">Метка.</param>
        /// <param name="parameters">Параметры подписи.</param>
        public SignatureInputField(string label, SignatureParameters parameters)
        {
            ArgumentNullException.ThrowIfNull(label, nameof(label));
            ArgumentNullException.ThrowIfNull(parameters, nameof(parameters));
            
            // The label must match the one used in SignatureField so the input and the signature
            // pair up.
            _label = label; //базовое - sig1
            _parameters = parameters; // параметры подписи
        }

        /// <summary>
        /// Возвращает сериализованное значение структурированного поля Signature-Input.
        /// </summary>
        /// <returns></returns>
        public string GetHeaderValue() // ex. sig1=("@method" "@request-target" "host" "date" "content-type" "digest" "content-length");created=1638698686;keyId="XXX";alg="GostR3411-94-with-GostR3410-2001"
            => _label + "=" + _parameters.Serialize();
    }
}
