using System.Text;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Common.Extensions;

/// <summary>
/// Хелпер для стандартных действий со строками
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Удаляет не цефровые символы из строки
    /// </summary>
    /// <param name="source">Входная строка</param>
    public static string RemoveNonDigitsChars(this string source)
        => string.IsNullOrWhiteSpace(source)
            ? source
            : new string(source.Where(char.IsDigit).ToArray());

    /// <summary>
    /// Проверяет, является ли строка base64 encoded
    /// </summary>
    /// <param name="source">Входная строка</param>
    public static bool IsBase64Encoded(this string source)
    {
        // The buffer is as long as the input, and decoded base64 is always shorter than its text,
        // so a false result means invalid base64, not a buffer that is too small.
        var buffer = new Span<byte>(new byte[source.Length]);
        // The decoded bytes are thrown away; only validity matters. An empty string decodes to
        // zero bytes and counts as base64.
        return Convert.TryFromBase64String(source, buffer, out _);
    }

    /// <summary>
    /// Определяет падеж числа
    /// </summary>
    /// <param name="number">Входное число</param>
    /// <param name="nominative">Именительный падеж</param>
    /// <param name="genitive">Родительный падеж</param>
    /// <param name="pluralGenitive">Родительный падеж множественного числа</param>
    public static string ChooseDeclensionForm(
        this int number,
        string nominative,
        string genitive,
        string pluralGenitive)
        => GetMeaningDigits(number) switch
        {
            >= 2 and <= 4 => genitive,
            1 => nominative,
            _ => pluralGenitive
        };

    /// <summary>
    /// Получить значащие цифры в десятичном числе
    /// </summary>
    /// <param name="number">Десятичное число</param>
    private static int GetMeaningDigits(int number)
    {
        // Russian word forms depend on the last two digits: 11 to 19 take the plural genitive,
        // while above 19 only the last digit counts.
        const int twoDigits = 100;
        const int oneDigit = 20;
        if (number >= twoDigits)
            number %= twoDigits;
        // Example: 121 -> 21 -> 1 gives the nominative; 112 -> 12 gives the plural genitive; 24 ->
        // 4 gives the genitive. Negative numbers are not reduced, so they fall through to the
        // plural genitive.
        if (number >= oneDigit)
            number %= 10;
        return number;
    }

    /// <summary>
    /// Получить дату из строки, приведённой к типу
    /// </summary>
    /// <param name="dateTime">Дата, приведённая к типу string</param>
    /// <returns>Дата, если возможно привести к типу DateTime. В противном случае - null</returns>
    public static DateTime? TryGetDateTime(this string dateTime)
    {
        // Parsing uses the current culture, so the same text can give different dates after
        // SetCulture switches between en-US and ru-RU.
        if (!DateTime.TryParse(dateTime, out var startDate)) return null;
        return startDate;
    }

    /// <summary>
    /// Обрамляет строку заданным значением
    /// </summary>
    public static string Wrap(this string source, char value)
        => $"{value}{source}{value}";

    /// <summary>
    /// Проверяет строку на JavaScript Object Notation (JSON)
    /// </summary>
    /// <param name="source">Строка. </param>
    public static bool IsValidJson(this string source)
    {
        // Null, empty and whitespace are rejected up front, so JToken.Parse never sees them.
        if (string.IsNullOrWhiteSpace(source)) return false;

        try
        {
            // Any parseable token counts as JSON, including bare numbers, strings and literals,
            // not just objects and arrays.
            JToken.Parse(source);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Получить hex-строку из строки base64 указанной кодировки
    /// </summary>
    /// <param name="source">Строка в base64 указанной кодировки</param>
    /// <param name="sourceEncoding">Заданная кодировка исходной строки</param>
    /// <param name="targetEncoding">Заданная кодировка результирующей строки</param>
    /// <returns>Hex-строка в заданной кодировке</returns>
    public static string Base64ToHex(
        this string source,
        Encoding sourceEncoding,
        Encoding targetEncoding)
    {
        // Throws FormatException on invalid base64; unlike IsBase64Encoded, nothing is caught
        // here.
        var decodedBytes = Convert.FromBase64String(source);
        var sourceString = sourceEncoding.GetString(decodedBytes);
        // The bytes are re-encoded through a string, so characters the target encoding cannot
        // represent are replaced by that encoding's fallback before hex conversion.
        var targetBytes = targetEncoding.GetBytes(sourceString);
        // Output is uppercase hex with no separators, two characters per byte.
        return Convert.ToHexString(targetBytes);
    }
}
