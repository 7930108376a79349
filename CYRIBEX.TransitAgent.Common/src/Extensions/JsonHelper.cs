using System.Linq;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Common.Extensions;

/// <summary>
/// Хелпер для стандартных действий с Json
/// </summary>
public static class JsonHelper
{
    /// <summary>
    /// Получить строковое представление значения токена по пути
    /// </summary>
    /// <param name="token"> Токен</param>
    /// <param name="path"> Путь до токена</param>
    /// <returns> Строковое представление токена. Пустая строка, если токен не найден</returns>
    public static string GetTokenValue(this JToken token, string path)
    {
        var extractionToken = token?.SelectToken(path);
        if (extractionToken == null) return string.Empty;
        return extractionToken?.Type switch
        {
            JTokenType.Null => string.Empty,
            JTokenType.Date => ((DateTime?)extractionToken).ToString(),
            _ => (string?)extractionToken ?? string.Empty
        };
    }

    /// <summary>
    /// Получить дату в заданом формате
    /// </summary>
    /// <param name="token"> Токен</param>
    /// <param name="path"> Путь до токена</param>
    /// <param name="pattern"> Форматирование даты</param>
    /// <returns> Дата в заданом формате. Null, если токен не найден</returns>
    public static string? GetTokenDateTimeValue(
        this JToken token,
        string path,
        string pattern = "dd.MM.yyyy")
    {
        var extractionToken = (DateTime?)token?.SelectToken(path);
        return extractionToken?.ToString(pattern);
    }

    /// <summary>
    /// Объединить json-строки в некий json-массив с указанным в скобочках разделением
    /// </summary>
    /// <param name="jsonObjects">Строки Json</param>
    public static JArray CombineIntoJsonArray(this IEnumerable<string> jsonObjects)
        => JArray.Parse(string.Format("[{0}]", string.Join(',', jsonObjects)));
}
