using System;
using System.Globalization;

namespace CYRIBEX.TransitAgent.Common;

/// <summary>
/// Преобразование дат
/// </summary>
public static class DateConverter
{
    /// <summary>
    /// Приводит дату в формат дд.мм.уууу для отправки в UFRS 
    /// </summary>
    /// <param name="date">Дата</param>
    public static string ToRuDate(this DateTime? date)
    {
        // A null date gives null rather than an empty string, so callers must handle a null
        // result.
        return date == null ? null : ToRuDate(date.Value);
    }

    /// <summary>
    /// Приводит дату в формат дд.мм.уууу для отправки в UFRS 
    /// </summary>
    /// <param name="date">Дата</param>
    public static string ToRuDate(this DateTime date)
    {
        // Invariant culture keeps the dots and digits fixed whatever the thread culture is, for
        // example 5 March 2024 gives "05.03.2024".
        return date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Преобразует дату из формата ru-RU
    /// </summary>
    /// <param name="source">Дата</param>
    /// <returns>Валидная дата или null</returns>
    public static DateTime? ParseRuDate(string source)
    {
        if (string.IsNullOrWhiteSpace(source))
        {
            return null;
        }

        // Parsing with ru-RU reads day before month, so "05.03.2024" is 5 March and not 3 May.
        var provider = new CultureInfo("ru-RU");
        if (DateTime.TryParse(source, provider, DateTimeStyles.None, out var d))
        {
            return d;
        }

        return null;
    }

    /// <summary>
    /// Приводит строку с датой в формате ru-RU к формату дд.мм.уууу
    /// </summary>
    public static string ConvertDateToRuFormat(string inputDate)
    {
        // Unparseable, empty or null input gives null rather than throwing.
        return ParseRuDate(inputDate)?.ToRuDate();
    }

    /// <summary>
    /// Конвертирует дату в Utc
    /// </summary>
    /// <remarks>
    /// Если значение даты не задано, то возвращается DateTime в исходном значении.
    /// Если DateTime не задано Kind, то выполняется вычитание 3 часов (GMT+3), в противном случае конвертация для не-utc дат
    /// </remarks>
    /// <param name="dateTime">Опциональное значение DateTime</param>
    public static DateTime ToUtc(this DateTime dateTime)
    {
        // The default DateTime is passed through unchanged as an "unset" marker instead of being
        // shifted into the previous day.
        if (dateTime == default)
            return default;

        // An Unspecified value is taken as GMT+3 local time, so 12:00 becomes 09:00 UTC; Local or
        // Utc values go through the system conversion.
        return dateTime.Kind switch
        {
            DateTimeKind.Unspecified => DateTime.SpecifyKind(dateTime.AddHours(-3), DateTimeKind.Utc),
            _ => dateTime.ToUniversalTime()
        };
    }

    /// <summary>
    /// Возвращает UTC дату
    /// </summary>
    /// <param name="dateTime">Значение DateTime</param>
    /// <returns>дата в UTC</returns>
    public static DateTime GetUtcDate(this DateTime dateTime)
    {
        if (dateTime == default)
            return default;

        // Unlike ToUtc, an Unspecified value keeps its calendar date with no hour shift and is
        // only relabelled as UTC.
        return dateTime.Kind == DateTimeKind.Unspecified
            ? DateTime.SpecifyKind(dateTime.Date, DateTimeKind.Utc)
            : dateTime.ToUniversalTime().Date;
    }
}
