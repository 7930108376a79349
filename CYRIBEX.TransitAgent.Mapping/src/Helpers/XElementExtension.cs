using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CYRIBEX.TransitAgent.Mapping.Helpers;

/// <summary>
/// Расширения для работы с элементами модели XML-документа
/// </summary>
public static class XElementExtension
{
    /// <summary>
    /// Выборка пути без учета имен. Если XElement содержит не корневой XElement, контекстом пути будет являться искомый элемент.
    /// Например, поиск элемента с именем CATEGORY: "Body/*/CATEGORY", "/*/Body/*/CATEGORY", "Body/elements/element[7]/CATEGORY" и т.д.
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="path">Xpath-выражение для выборки элемента</param>
    /// <returns>Возвращает перечень элементов, полученных по выражению из исходного документа</returns>
    public static IEnumerable<XElement> GetXPathElements(this XElement element, string path)
    {
        // Relative paths are prefixed with '/' only so that ReplaceNamespace inserts "ns:" before
        // the first step; the '/' is then removed to keep the path relative to this element.
        bool hasNameSpaceContext = path.StartsWith("/") || path.StartsWith(".");
        if (!hasNameSpaceContext)
            path = "/" + path;

        path = XmlHelper.ReplaceNamespace(path);
        if (!hasNameSpaceContext)
            path = path[1..];

        // "ns" is bound to this element's namespace, not the document root's.
        string? nameSpace = element.Name.NamespaceName;

        var nsmgr = new XmlNamespaceManager(new NameTable());
        nsmgr.AddNamespace("ns", nameSpace);

        return element.XPathSelectElements(path, nsmgr);
    }

    /// <summary>
    /// Выборка атрибута. Если XElement содержит не корневой XElement, контекстом пути будет являться искомый элемент.
    /// Например, поиск атрибута IdnNumCountry элемента IdnPassPerson: "Body/*/IdnPassPerson/@IdnNumCountry", "/*/Body/*/IdnPassPerson/@IdnNumCountry", "/*/IdnPassPerson/@IdnNumCountry", "Body/elements/element[7]/IdnPassPerson/@IdnNumCountry" и т.д.
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="path">Xpath-выражение для выборки атрибута</param>
    /// <returns>Значение атрибута</returns>
    public static string? GetXPathAttributeValue(this XElement element, string path)
    {
        // Splits the same way as the document version: exactly one "/@" is required, otherwise
        // null is returned.
        string[] parts = path.Split("/@");

        if (parts.Length != 2)
            return null;

        var el = element.GetXPathElement(parts[0]);
        return el?.Attribute(parts[1])?.Value;
    }

    /// <summary>
    /// для xml-документа, использует переданное пространство имен
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="path">Xpath-выражение для выборки</param>
    /// <param name="nameSpace">Имя пространства имен для поиска элемента</param>
    /// <returns>Возвращает перечень элементов, полученных по выражению из исходного документа</returns>
    public static IEnumerable<XElement> GetXPathElements(this XElement element, string path, XNamespace nameSpace)
    {
        // Prefixes every '/', so a relative path's first step gets no "ns:" prefix.
        path = path.Replace("/", "/ns:");
        var strNameSpace = nameSpace.NamespaceName;
        var nsmgr = new XmlNamespaceManager(new NameTable());
        nsmgr.AddNamespace("ns", strNameSpace);
        return element.XPathSelectElements(path, nsmgr);
    }

    /// <summary>
    /// для xml-документа, использует пространство имен: первого элемента корня
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="path">Xpath-выражение для выборки</param>
    /// <returns>Возвращает первый элемент, полученный по выражению из исходного документа</returns>
    public static XElement? GetXPathElement(this XElement element, string path)
    {
        return element.GetXPathElements(path).FirstOrDefault();
    }

    /// <summary>
    /// для xml-документа, использует переданное пространство имен
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="path">Xpath-выражение для выборки</param>
    /// <param name="nameSpace">Имя пространства имен для поиска элемента</param>
    /// <returns>Возвращает первый элемент, полученный по выражению из исходного документа</returns>
    public static XElement? GetXPathElement(this XElement element, string path, XNamespace nameSpace)
    {
        return element.GetXPathElements(path, nameSpace).FirstOrDefault();
    }

    /// <summary>
    /// Выборка всех элементов из всех узлов по имени с учетом пространства имен
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="elementName">Название элемента</param>
    /// <returns>Возвращает все найденные элементы  </returns>
    public static IEnumerable<XElement> FindAllElements(this XElement element, string elementName)
    {
        // Returns an empty sequence when called on null.
        if (element == null)
            return Array.Empty<XElement>();

        XNamespace ns = element.Name.NamespaceName;
        return element.Descendants(ns + elementName);
    }

    /// <summary>
    /// Выборка первого элемента из всех узлов по имени с учетом пространства имен
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="elementName">Название элемента</param>
    /// <returns>Возвращает первый найденный элемент <seealso cref="FindAllElements"/> </returns>
    public static XElement? FindElement(this XElement element, string elementName)
    {
        return element.FindAllElements(elementName).FirstOrDefault();
    }

    /// <summary>
    /// Получение полного пути до элемента используя имя ("/Root/Element/Label")
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="separator">Разделитель элементов</param>
    public static string XPath(this XElement element, string separator = "/")
    {
        // Builds the path from the root down, with no indexes; sibling elements of the same name
        // produce the same path.
        var nodes = new Stack<XElement>();
        XElement? c;
        for (c = element; c != null; c = c.Parent)
        {
            nodes.Push(c);
        }

        var buffer = new StringBuilder();
        while (nodes.Count > 0)
        {
            var node = nodes.Pop();

            buffer.AppendFormat("{0}{1}", separator, node.Name.LocalName);
        }

        return buffer.ToString();
    }

    /// <summary>
    /// Получение полного пути до элемента используя имя
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="separator">Разделитель элементов</param>
    public static string XPathExt(this XElement element, string separator = "/")
    {
        // Uses 1-based XPath indexes. An element that is unique among its same-named siblings gets
        // none; for example the third of three Ntry siblings gets "Ntry[3]" and the first gets
        // "Ntry[1]".
        var nodes = new Stack<(XElement element, int index)>();
        XElement? c;
        for (c = element; c != null; c = c.Parent)
        {
            var indexBefore = c.ElementsBeforeSelf(c.Name).Count();
            var indexAfter = c.ElementsAfterSelf(c.Name).Count();
            if (indexBefore == 0 && indexAfter > 0)
            {
                //Указывается только для первого элемента, если идущие после него
                //элементы имеют то же имя
                nodes.Push((c, 1));
            }
            else if (indexBefore > 0)
            {
                //Индекс среди одинаковых элементов для указания в xpath
                nodes.Push((c, indexBefore + 1));
            }
            else
            {
                //Последний и/или единственный среди одинаковых элементов
                nodes.Push((c, 0));
            }
        }

        var buffer = new StringBuilder();
        while (nodes.Count > 0)
        {
            var (node, index) = nodes.Pop();
            if (index > 0)
                buffer.AppendFormat("{0}{1}[{2}]", separator, node.Name.LocalName, index);
            else
                buffer.AppendFormat("{0}{1}", separator, node.Name.LocalName);
        }

        return buffer.ToString();
    }

    /// <summary>
    /// Установка значения XPath-элемента
    /// </summary>
    /// <param name="element">XML-элемент</param>
    /// <param name="xpath">XPath выражения для определения положения XML-элемента</param>
    /// <param name="value">Значение элемента или атрибута</param>
    public static void SetXPathElementValue(this XElement element, string xpath, string value)
    {
        // Adds the attribute or replaces the value of an existing one. A missing target element
        // throws a NullReferenceException.
        if (xpath.Contains('@'))
        {
            var pathParts = xpath.Split('@');
            xpath = pathParts.FirstOrDefault()?.TrimEnd('/')!;
            var attribute = new XAttribute(pathParts.Last(), value);
            element.GetXPathElement(xpath)!.SetAttributeValue(attribute.Name, attribute.Value);
        }
        else
        {
            element.GetXPathElement(xpath)!.Value = value;
        }
    }
}
