/*
 * Reads typed values from an XDocument by path, where "[*]" marks array positions. Callers step
 * through arrays with Array. Array pushes an entry onto a stack of open arrays and keeps that
 * array's current element while the caller consumes the enumeration. GetValue resolves a path
 * under an open array relative to that array's current element; otherwise it fills the supplied
 * indexes into "[*]" and queries the whole document. Blank text reads as null, and several matches
 * are summed or concatenated by type. Each array stays open until its enumeration runs to the end,
 * so nested enumerations must be consumed from the inside out.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CYRIBEX.TransitAgent.Mapping.Helpers;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;

public class XmlDocumentReader : IDocumentReader, IArrayIterator
{
    private readonly XDocument _document;
    /// <summary>
    /// The innermost open array is on top, and Stack enumerates from the top, so the lookup in
    /// GetValue finds the innermost match first.
    /// </summary>
    private readonly Stack<ArrayItem> _arrays = new();

    public XmlDocumentReader(XDocument document)
    {
        _document = document;
    }

    /// <summary>
    /// Counts the elements matched once the indexes are filled in; a null result from the lookup
    /// counts as 0.
    /// </summary>
    public int GetArrayLength(string path, IEnumerable<int> arrayIndexes)
    {
        path = ApplyArrayIndexes(path, arrayIndexes);
        var elements = _document.GetXPathElements(path);
        return elements?.Count() ?? 0;
    }

    /// <summary>
    /// Replaces each "[*]" in turn, left to right, with a 1-based XPath position. For example,
    /// "/A/B[*]/C[*]" with indexes 0 and 2 gives "/A/B[1]/C[3]". Any "[*]" left over stays in the
    /// path, and extra indexes are ignored.
    /// </summary>
    private static string ApplyArrayIndexes(string path, IEnumerable<int> arrayIndexes)
    {
        // Escaping makes the brackets and the star match literally instead of as a character
        // class.
        Regex indexRegex = new Regex(Regex.Escape("[*]"));
        foreach (int index in arrayIndexes)
        {
            path = indexRegex.Replace(path, $"[{index + 1}]", 1);
        }

        return path;
    }

    public object? GetValue(string path, IEnumerable<int> arrayIndexes, ValueType type)
    {
        string? attrName = null;

        // A path ending in "/@name" is split. For example, "/Doc/Item/@code" gives attribute
        // "code" on "/Doc/Item". An "@" inside a predicate is not right after the last slash, so
        // it is left alone, and an "@" at position 0 is never split.
        int atIndex = path.LastIndexOf("@", StringComparison.Ordinal);
        if (atIndex > 0)
        {
            int slashIndex = path.LastIndexOf("/", StringComparison.Ordinal);
            if (atIndex == slashIndex + 1)
            {
                attrName = path.Substring(atIndex + 1);
                path = path.Substring(0, slashIndex);
            }
        }

        // The prefix test is on the raw path, still holding "[*]". With open array
        // "/Doc/Items/Item[*]", the path "/Doc/Items/Item[*]/Name" is evaluated as "Name" on the
        // current item, and arrayIndexes are not used.
        var openArray = _arrays.FirstOrDefault(a => path.StartsWith(a.Path));
        IEnumerable<XElement> elements;
        if (openArray != null)
        {
            elements = path == openArray.Path
                ? new[] {openArray.CurrentNode}
                : openArray.CurrentNode.GetXPathElements(
                    path.Substring(openArray.Path.Length + 1,
                        path.Length - (openArray.Path.Length + 1)));
        }
        else
        {
            path = ApplyArrayIndexes(path, arrayIndexes);
            elements = _document.GetXPathElements(path);
        }

        // No match, whether element or attribute, reads as null.
        if (!elements.Any())
        {
            return null;
        }

        // Several matches are combined: integers and numbers are summed, strings concatenated,
        // each match giving its attribute's value when the path names one. Other types fall
        // through and use the first match.
        object? MatchValue(XElement e) => attrName == null ? ElementValueToObject(e, type)
            : e.Attributes().FirstOrDefault(a => a.Name == attrName) is { } attr ? AttributeValueToObject(attr, type) : null;
        if (elements.Count() > 1)
        {
            switch (type)
            {
                case ValueType.Integer:
                    // Example: matches "2" and "3" give 5. Nullable Sum skips nulls, so blank
                    // matches add nothing, and all-blank matches give 0, not null.
                    return elements.Sum(e => (long?)MatchValue(e));
                case ValueType.Number:
                    return elements.Sum(e => (decimal?)MatchValue(e));
                case ValueType.String:
                    return string.Join(string.Empty, elements.Select(MatchValue));
            }
        }

        var element = elements.First();

        // A single match, or a type that cannot be combined, uses the first match.
        if (attrName == null)
        {
            return ElementValueToObject(element, type);
        }
        else
        {
            var attribute = element.Attributes().FirstOrDefault(a => a.Name == attrName);
            if (attribute == null)
            {
                return null;
            }
            else
            {
                return AttributeValueToObject(attribute, type);
            }
        }
    }

    /// <summary>
    /// Converts through XAttribute's explicit casts, which parse XML-schema text such as "true" or
    /// ISO dates. Date, DateTime and Time all come back as DateTime, and only String turns
    /// whitespace-only text into null.
    /// </summary>
    private static object? AttributeValueToObject(XAttribute attribute, ValueType type)
    {
        switch (type)
        {
            case ValueType.String:
                var value = (string)attribute;
                return string.IsNullOrWhiteSpace(value) ? null : value;
            case ValueType.Number:
                return (decimal?)attribute;
            case ValueType.Integer:
                return (long?)attribute;
            case ValueType.Boolean:
                return (bool?)attribute;
            case ValueType.DateTime:
            case ValueType.Date:
            case ValueType.Time:
                return (DateTime?)attribute;
            case ValueType.Null:
            default:
                return null;
        }
    }

    /// <summary>
    /// Value joins all descendant text. When it is blank the method returns null before any
    /// parsing, so an empty numeric element reads as null for every type.
    /// </summary>
    private static object? ElementValueToObject(XElement element, ValueType type)
    {
        if (string.IsNullOrWhiteSpace(element.Value))
        {
            return null;
        }

        switch (type)
        {
            case ValueType.String:
                return (string?) element;
            case ValueType.Number:
                return (decimal?) element;
            case ValueType.Integer:
                return (long?) element;
            case ValueType.Boolean:
                return (bool?) element;
            case ValueType.DateTime:
            case ValueType.Date:
            case ValueType.Time:
                return (DateTime?) element;
            case ValueType.Null:
            default:
                return null;
        }
    }

    /// <summary>
    /// As an iterator, nothing here runs until enumeration starts. Between yields, CurrentNode
    /// holds the item that GetValue reads relative paths from.
    /// </summary>
    public IEnumerable<int> Array(string path)
    {
        if (!path.EndsWith("[*]"))
        {
            path += "[*]";
        }
        // The last segment without "[*]" is the item element name; for example ".../Items/Item[*]"
        // gives base ".../Items" and name "Item". The base gets the indexes of the enclosing open
        // arrays, outermost first.
        int lastPathSeparatorIndex = path.LastIndexOf('/');
        var pathBase = ApplyArrayIndexes(path.Substring(0, lastPathSeparatorIndex), _arrays.Reverse().Select(x => x.CurrentIndex));
        // Path keeps its "[*]" so the raw prefix test in GetValue matches paths written the same
        // way.
        var arrayItem = new ArrayItem
        {
            Path = path,
            ElementName = path.Substring(lastPathSeparatorIndex + 1, path.Length - 3 - (lastPathSeparatorIndex + 1))
        };
        // If the container is missing, the enumeration is empty and nothing is pushed.
        var arrayElement = _document.GetXPathElement(pathBase);
        if (arrayElement == null)
        {
            yield break;
        }

        _arrays.Push(arrayItem);
        arrayItem.CurrentIndex = 0;
        var ns = arrayElement.Name.Namespace;
        // Descendants matches items at any depth below the container, in document order, looked up
        // in the container's namespace.
        foreach (var element in arrayElement.Descendants(ns + arrayItem.ElementName))
        {
            arrayItem.CurrentNode = element;
            // Yields before incrementing, so callers see indexes 0, 1, 2 and so on.
            yield return arrayItem.CurrentIndex;
            arrayItem.CurrentIndex++;
        }

        // Popping after the last item makes later lookups of this path fall back to document-wide
        // index substitution.
        _arrays.Pop();
    }

    /// <summary>
    /// State of one open array: its "[*]" path, item name, current element and 0-based position.
    /// </summary>
    private class ArrayItem
    {
        public string Path { get; init; } = null!;
        public string ElementName { get; init; } = null!;
        public XElement CurrentNode { get; set; } = null!;
        public int CurrentIndex { get; set; }
    }
}
