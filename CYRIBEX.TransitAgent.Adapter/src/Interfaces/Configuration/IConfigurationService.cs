using CYRIBEX.TransitAgent.Adapter.Configuration;
using Microsoft.Extensions.Localization;
using CYRIBEX.TransitAgent.Localization;

namespace CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration
{
    /// <summary>
    /// Adapter-specific settings: identity, encrypted keys, page controls and updates.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Id адаптера.
        /// </summary>
        int AdapterId { get; }
        
        /// <summary>
        /// Заголовок адаптера.
        /// </summary>
        string Title { get; }
        
        /// <summary>
        /// Заголовок адаптера на английском.
        /// </summary>
        string EnTitle { get; }

        /// <summary>
        /// Заголовок адаптера.
        /// </summary>
        string ActualTitle { get; }

        /// <summary>
        /// Ключи, которые необходимо хранить в зашифрованном виде.
        /// </summary>
        string[] EncryptedKeys { get; }
        
        /// <summary>
        /// Получить JSON контролов для страницы Конфигурации.
        /// </summary>
        Task<string> GetConfigControls(IConfigBase config, IStringLocalizer<SharedLocalization> localizer, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Overloads that apply settings from a dictionary or from a JSON string.
        /// </summary>
        Task UpdateConfigAsync(IConfigBase config, Dictionary<string, string> values, CancellationToken cancellationToken = default);
        Task UpdateConfigAsync(IConfigBase config, string newConfigJson, CancellationToken cancellationToken = default);

        /// <summary>
        /// Получить токен индикации завершения работы программы.
        /// </summary>
        CancellationToken GetToken();
        
        /// <summary>
        /// Перезапускает программу.
        /// </summary>
        void Restart();
        
        /// <summary>
        /// Predefined configuration templates, with text taken from the localizer.
        /// </summary>
        AdapterConfigTemplate[] GetTemplates(IStringLocalizer<SharedLocalization> localizer);
    }
}
