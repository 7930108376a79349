using System;

namespace CYRIBEX.TransitAgent.Mapping.Helpers;

/// <summary>
/// Атрибут XPath
/// </summary>
public class XPathAttribute : Attribute
{
    /// <summary>
    /// Путь
    /// </summary>
    public string Path { get; init; }

    /// <summary>
    /// Найти значение 1-го тега (false), либо значения всех тегов в заданном пути(true)(В нутри одного должны быть все теги)
    /// </summary>
    public bool Multiple { get; init; }

    /// <summary>
    /// Конструктор атрибута выражения для поиска тэга в XML-документе
    /// </summary>
    /// <param name="root">Путь до корневого тэга</param>
    /// <param name="path">Путь до элемента</param>
    /// <param name="multiple">Найти значение 1-го тега (false), либо значения всех тегов в заданном пути(true)(В нутри одного должны быть все теги)</param>
    public XPathAttribute(string root, string path, bool multiple = false)
    {
        // Concatenated as written, so root and path have to supply exactly one '/' between them;
        // for example "/Document/BkToCstmrStmt/Stmt" plus "/Acct/Id" gives
        // "/Document/BkToCstmrStmt/Stmt/Acct/Id".
        Path = root + path;
        Multiple = multiple;
    }

    /// <summary>
    /// Констурктор атрибута выражения для поиска тэга в XML-документе
    /// </summary>
    /// <param name="path">Путь до элемента</param>
    /// <param name="multiple">Найти значение 1-го тега (false), либо значения всех тегов в заданном пути(true)(В нутри одного должны быть все теги)</param>
    public XPathAttribute(string path, bool multiple = false)
    {
        Path = path;
        Multiple = multiple;
    }

    /// <summary>
    /// Leaves Path null, and the mapping methods would throw on Contains if such an attribute were
    /// used.
    /// </summary>
    public XPathAttribute()
    {
        
    }
}
