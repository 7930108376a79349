using Microsoft.Extensions.DependencyInjection;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

namespace CYRIBEX.TransitAgent.Security;

/// <summary>
/// Расширения для регистрации сервисов библиотеки Bifit.Signer
/// </summary>
public static class DependencyInjection
{
    /// <summary>
    /// Регистрация сервисов библиотеки Bifit.Signer.RestClient в контейнере сервиса
    /// </summary>
    public static IServiceCollection AddBifitSigner(this IServiceCollection services)
    {
        // As singletons, one rest client and one signer are created on first resolve and shared
        // for the container's lifetime.
        services.AddSingleton<IBifitRestClient, BifitRestClient>();

        services.AddSingleton<ISigner, Signer>();

        services.AddSingleton<BifitSigner.BifitSignerService>();

        return services;
    }
}
