/*
 * Holds a key string normalized by Create: blank or whitespace-only input gives a key whose Value
 * is null, and any other input is trimmed.
 */
namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature.StructuredDataTypes.Dictionaries
{
    public class DictionaryKey
    {
        public string Value { get; init; }

        /// <summary>
        /// Private, so every instance goes through Create's normalization.
        /// </summary>
        private DictionaryKey(string value)
        {
            Value = value;
        }

        public static DictionaryKey Create(string value)
        {             
            if (string.IsNullOrWhiteSpace(value))
                return new DictionaryKey(null);
            return new DictionaryKey(value.Trim());
        }

    }
}
