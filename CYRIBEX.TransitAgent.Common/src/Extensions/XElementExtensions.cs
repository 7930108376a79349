using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Common.Extensions;

/// <summary>
/// Хелпер для стандартных действий с XElement
/// </summary>
public static class XElementExtensions
{
    /// <summary>
    /// Проверяет является ли элемент пустым
    /// </summary>
    /// <param name="element"> Входная строка</param>
    public static bool IsEmpty(this XElement? element)
        => element != null
           && string.IsNullOrEmpty(element.Value)
           && !element.HasAttributes
           && !element.HasElements;
}
