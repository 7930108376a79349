/*
 * Provides ASP.NET Core request-localization settings limited to "ru" and "en", with the first
 * entry, "ru", as the default culture. Each read of Options builds a new instance.
 */
using Microsoft.AspNetCore.Builder;

namespace CYRIBEX.TransitAgent.Adapter.Services.Localization;
public static class LocalizationOptions
{
    private static readonly string[] SupportedCultures = ["ru", "en"];

    public static RequestLocalizationOptions Options
    {
        get
        {
            // The default is taken by position, so reordering SupportedCultures changes the
            // default culture.
            return new RequestLocalizationOptions()
                .SetDefaultCulture(SupportedCultures[0])
                .AddSupportedCultures(SupportedCultures)
                .AddSupportedUICultures(SupportedCultures);
        }
    }
}
