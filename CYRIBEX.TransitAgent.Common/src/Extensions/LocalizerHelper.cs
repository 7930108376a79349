using System.Globalization;
using Microsoft.Extensions.Localization;
using CYRIBEX.TransitAgent.Localization;

namespace CYRIBEX.TransitAgent.Common.Extensions;

/// <summary>
/// Хелпер для локализации
/// </summary>
public static class LocalizerHelper
{
    /// <summary>
    /// Обновляет текущую культуру и возвращает локализованную строку
    /// </summary>
    /// <param name="culture">Локализация</param>
    /// <param name="factory">Фэбрика локализации</param>
    public static IStringLocalizer<SharedLocalization> SetCultureAndGetLocalizer(
        string culture,
        IStringLocalizerFactory factory)
    {
        // The culture is set on the calling thread before the localizer is built, so strings
        // looked up on that thread afterwards use this culture.
        SetCulture(culture);
        return new StringLocalizer<SharedLocalization>(factory);
    }

    /// <summary>
    /// Обновляет текущую культуру
    /// </summary>
    /// <param name="culture">Локализация</param>
    public static void SetCulture(string culture)
    {
        // Only "en" and "en-US" give English; any other value, including null or an unknown code,
        // falls back to ru-RU and never throws.
        // Resource strings are looked up by CurrentUICulture, formatting uses CurrentCulture; both
        // are switched.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture switch
        {
            "en" or "en-US" => new CultureInfo("en-US"),
            _ => new CultureInfo("ru-RU")
        };
    }
}
