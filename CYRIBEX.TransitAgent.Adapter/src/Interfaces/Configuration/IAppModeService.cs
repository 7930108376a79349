namespace CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration
{
    /// <summary>
    /// Сервис переключения режимов работы программы.
    /// </summary>
    public interface IAppModeService
    {
        /// <summary>
        /// Режим конфигурации.
        /// true - режим конфигурации, false - рабочий режим.
        /// </summary>
        bool ConfigurationMode { get; }
    }
}
