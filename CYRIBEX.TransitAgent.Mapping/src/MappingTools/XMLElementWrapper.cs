/*
 * Adapts an XElement to IElementWrapper using XPath helper extensions. A path holding '@'
 * addresses an attribute, whose value is wrapped in a new "value" element so callers read it
 * through Value like any element text.
 */
using CYRIBEX.TransitAgent.Mapping.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    public class XMLElementWrapper : IElementWrapper
    {
        private readonly XElement _element;

        public XMLElementWrapper(XElement element)
        {
            _element = element;
        }

        public IElementWrapper GetPathElement(string path)
        {
            if (!path.Contains('@'))
            {
                var element = _element.GetXPathElement(path);
                return new XMLElementWrapper(element);
            }

            var attributeValue = _element.GetXPathAttributeValue(path);
            // The synthetic element exists only to carry the attribute text; it has no link to the
            // source tree.
            return new XMLElementWrapper(new XElement("value", attributeValue));
        }

        public IEnumerable<IElementWrapper> GetPathElements(string path)
        {
            if (!path.Contains('@'))
            {
                IEnumerable<XElement> elements = _element.GetXPathElements(path);
                return elements.Select(e => new XMLElementWrapper(e));
            }

            var attributeValue = _element.GetXPathAttributeValue(path);
            // An attribute path always yields exactly one wrapper, whatever the attribute lookup
            // returned.
            return new[] { new XMLElementWrapper(new XElement("value", attributeValue)) };
        }

        /// <summary>
        /// A wrapper around a missing element gives null instead of throwing.
        /// </summary>
        public string Value => _element?.Value;
    }
}
