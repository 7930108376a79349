/*
 * Adapts a Newtonsoft JToken to IElementWrapper, so field rules query JSON sources with JSONPath
 * strings through the same calls as XML.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    public class JsonElementWrapper : IElementWrapper
    {
        private readonly JToken _element;

        public JsonElementWrapper(JToken element)
        {
            _element = element;
        }

        public IElementWrapper GetPathElement(string path)
        {
            // A path that matches nothing yields a wrapper around null rather than null itself.
            return new JsonElementWrapper(_element.SelectToken(path));
        }

        public IEnumerable<IElementWrapper> GetPathElements(string path)
        {
            return _element.SelectTokens(path).Select(e => new JsonElementWrapper(e));
        }

        /// <summary>
        /// Uses Newtonsoft's explicit string conversion of the wrapped token.
        /// </summary>
        public string Value => (string)_element;
    }
}
