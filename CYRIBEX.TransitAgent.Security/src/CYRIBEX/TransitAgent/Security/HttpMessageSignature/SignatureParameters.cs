using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature.Serialization;

namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature
{
    /// <summary>
    /// Представляет класс, который хранит компоненты подписи и ее параметры.
    /// </summary>
    public class SignatureParameters
    {
        private readonly IList<string> _components = new List<string>();
        private readonly IList<SignatureParameterValue> _parameters = new List<SignatureParameterValue>();

        /// <summary>
        /// Добавляет компонент в список компонентов подписи.
        /// </summary>
        /// <param name="component">Компонент подписи.</param>
        public SignatureParameters AddComponent(string component)
        {
            // Blank or duplicate components are ignored silently, so the component list never
            // repeats an entry.
            if (string.IsNullOrWhiteSpace(component) || _components.Contains(component))
                return this;

            _components.Add(component);
            return this;
        }

        /// <summary>
        /// Добавляет новый параметр в подпись.
        /// </summary>
        /// <param name="parameter">Новый параметр.</param>
        public SignatureParameters AddParameter(SignatureParameterValue parameter)
        {
            // The first parameter with a given name wins; later ones with the same name are
            // dropped. Names are compared with case sensitivity.
            if (_parameters.All(p => p.Name != parameter.Name))
                _parameters.Add(parameter);

            return this;
        }
        
        /// <summary>
        /// Выполняет сериализацию структурированного поля.
        /// </summary>
        /// <returns>Строка со значением поля.</returns>
        public string Serialize() 
        {
            // At least one component is required; a serialized input with no covered components is
            // rejected.
            if (!_components.Any())
                throw new Exception("Список компонентов подписания не может быть пустым");
            var builder = new StringBuilder();
            builder.Append(Serializer.InnerList(_components));

            foreach (var parameter in _parameters)
            {
                builder.Append(';');
                builder.Append(parameter.Serialize());
            }

            return builder.ToString();
        }
    }
}
