using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CYRIBEX.TransitAgent.Mapping.Helpers;

public static class XDocumentExtension
{
    /// <summary>
    /// для xml-документа, использует пространство имен: первого элемента корня
    /// </summary>
    /// <param name="xml">XML-документ</param>
    /// <param name="path">xpath-выражение для выборки элемента XML-документа</param>
    /// <returns>Возвращает перечень элементов, полученных по выражению из исходного документа</returns>
    public static IEnumerable<XElement> GetXPathElements(this XDocument xml, string path)
    {
        // Adds the "ns:" prefix to each step so that names match the root element's default
        // namespace.
        path = XmlHelper.ReplaceNamespace(path);

        // A document without a root element gives a null namespace here.
        var nameSpace = xml.Root?.Name.NamespaceName;

        var nsmgr = new XmlNamespaceManager(new NameTable());
        nsmgr.AddNamespace("ns", nameSpace!);
        return xml.XPathSelectElements(path, nsmgr);
    }

    /// <summary>
    /// для xml-документа, использует переданное пространство имен
    /// </summary>
    /// <param name="xml">XML-документ</param>
    /// <param name="path">xpath-выражение для выборки элемента</param>
    /// <param name="nameSpace">Пространство имен для работы с XPath</param>
    /// <returns>Возвращает перечень элементов, полученных по выражению из исходного документа</returns>
    public static IEnumerable<XElement> GetXPathElements(this XDocument xml, string path, XNamespace nameSpace)
    {
        // Every '/' that does not start a "//" gets a prefix, so "//a" becomes "//ns:a" and a path
        // containing "*" turns into "ns:*".
        path = Regex.Replace(path, "/(?!/)", "/ns:");
        var strNameSpace = nameSpace.NamespaceName;
        var nsmgr = new XmlNamespaceManager(new NameTable());
        nsmgr.AddNamespace("ns", strNameSpace);
        return xml.XPathSelectElements(path, nsmgr);
    }

    /// <summary>
    /// для xml-документа, использует пространство имен: первого элемента корня
    /// </summary>
    /// <param name="xml">XML-документ</param>
    /// <param name="path">xpath-выражение для выборки</param>
    /// <returns>Возвращает первый элемент, полученный по выражению из исходного документа</returns>
    public static XElement? GetXPathElement(this XDocument xml, string path)
    {
        return xml.GetXPathElements(path).FirstOrDefault();
    }

    /// <summary>
    /// для xml-документа, использует переданное пространство имен
    /// </summary>
    /// <param name="xml">XML-документ</param>
    /// <param name="path">xpath-выражение для выборки</param>
    /// <param name="nameSpace">Пространство имен</param>
    /// <returns>Возвращает первый элемент, полученный по выражению из исходного документа</returns>
    public static XElement? GetXPathElement(this XDocument xml, string path, XNamespace nameSpace)
    {
        return xml.GetXPathElements(path, nameSpace).FirstOrDefault();
    }

    /// <summary>
    /// Выборка всех элементов из всех узлов по имени с учетом пространства имен
    /// </summary>
    /// <param name="xml">Xml-документ</param>
    /// <param name="elementName">Название элемента</param>
    /// <returns>Возвращает все найденные элементы  </returns>
    public static IEnumerable<XElement> FindAllElements(this XDocument xml, string elementName)
    {
        // Matches elements by name within the root's namespace only; elements in other namespaces
        // are not found.
        XNamespace ns = xml.Root?.Name.NamespaceName!;
        return xml.Descendants(ns + elementName);
    }

    /// <summary>
    /// Выборка первого элемента из всех узлов по имени с учетом пространства имен
    /// </summary>
    /// <param name="xml">Xml-документ</param>
    /// <param name="elementName">Название элемента</param>
    /// <returns>Возвращает первый найденный элемент <seealso cref="FindAllElements"/> </returns>
    public static XElement? FindElement(this XDocument xml, string elementName)
    {
        return xml.FindAllElements(elementName).FirstOrDefault();
    }

    /// <summary>
    /// Получение значения элемента XML по XPath-выражению для документа 
    /// </summary>
    /// <param name="document">Xml-документ</param>
    /// <param name="path">XPath-выражения вида: /Eedsdocument/Customer/ORG</param>
    public static string? GetXElementValue(this XDocument document, string path)
    {
        var element = document.GetXElementByPath(path);

        return element?.Value;
    }

    /// <summary>
    /// Получение XElement по XPath-выражению для документа 
    /// </summary>
    /// <param name="document">Xml-документ</param>
    /// <param name="path">XPath-выражения вида: /Eedsdocument/Customer/ORG</param>
    public static XElement? GetXElementByPath(this XDocument document, string path)
    {
        // Walks the tree by local name, ignoring namespaces. The first step has to equal the
        // root's name, otherwise the result is null.
        var elems = path.Split("/", StringSplitOptions.RemoveEmptyEntries).ToList();
        elems.Reverse();
        Stack<string> pathArray = new(elems); //LIFO, порядок обратный, поэтому Reverse

        XElement? result = document.Root;

        if (!pathArray.TryPop(out var elemName) || result!.Name.LocalName != elemName)
        {
            return null;
        }

        while (result is not null && pathArray.TryPop(out var elem))
        {
            var index = 0;

            // Indexes are 1-based, as in XPath; for example "Item[2]" selects the second
            // Item. An empty "[]" makes int.Parse throw.
            var indexMatch = Regex.Match(elem, @"\[(\d*)\]");
            if (indexMatch.Success)
            {
                index = int.Parse(indexMatch.Groups[1].Value) - 1;

                elem = Regex.Replace(elem, @"\[.*\]", string.Empty);
            }

            // A missing child or an index out of range ends the walk with null.
            var childElements = result.Elements().Where(e => e.Name.LocalName == elem);
            if (index >= 0 && childElements.Count() > index)
            {
                result = childElements.ElementAt(index);
            }
            else
            {
                result = null;
            }
        }

        return result;
    }

    public static string? GetXElementAttributeValue(this XDocument document, string path)
    {
        // Expects exactly one "/@"; for example "/A/B/@id" gives "/A/B" and "id". Any other shape
        // returns null.
        string[] parts = path.Split("/@");

        if (parts.Length == 2)
        {
            var element = GetXElementByPath(document, parts[0]);
            return element?.Attribute(parts[1])?.Value;
        }
        else
        {
            return null;
        }
    }
}
