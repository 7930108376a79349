using System.IO;
using  System.Reflection;
using System;

namespace CYRIBEX.TransitAgent.Common;

/// <summary>
/// Каталоги
/// </summary>
public static class Directories
{
    /// <summary>
    /// Каталог с журналами выполнения
    /// </summary>
    public static string LogsDirectory { get; }

    /// <summary>
    /// Каталог с отчетами об ошибках
    /// </summary>
    public static string CrashReportDirectory { get; }

    /// <summary>
    /// Каталог установки
    /// </summary>
    public static string InstallDirectory { get; }

    /// <summary>
    /// Каталок с конфигурационными файлами
    /// </summary>
    public static string ConfigDirectory { get; }

    /// <summary>
    /// Каталог максера полей 1С
    /// </summary>
    public static string Mapper1CConfigDirectory { get; }

    /// <summary>
    /// Каталог конфигурации клиентов ФК
    /// </summary>
    public static string UfClientConfigDirectory { get; }

    /// <summary>
    /// Каталог конфигурации клиентов ФК по-умолчанию
    /// </summary>
    public static string DefaultUFClientConfigDirectory { get; }

    /// <summary>
    /// Корневой каталог
    /// </summary>
    public static string Root { get; }

    /// <summary>
    /// Каталог конфигурационных файлов банковских модулей
    /// </summary>
    public static string BankModulesConfigDirectory { get; }

    /// <summary>
    /// Каталог с ресурсными файлами банковских модулей
    /// </summary>
    public static string BankModulesStaticContentDirectory { get; }

    /// <summary>
    /// Каталог для размещения дополнительных справочников Агента
    /// </summary>
    public static string StaticContentDirectory { get; }

    /// <summary>
    /// Каталог производственного календаря агента
    /// </summary>
    public static string ProductionCalendarDirectory { get; }

    /// <summary>
    /// Runs once on first access; the directories built through EnsureDirectoryExists are created
    /// on disk, while the last four are only resolved and may not exist.
    /// </summary>
    static Directories()
    {
        // Assembly.GetEntryAssembly can be null in some hosts, which would throw here during type
        // initialization.
        Root = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)!;
        InstallDirectory = EnsureDirectoryExists(FindBinDirectory());
        // Relative fallbacks such as "../config" resolve against the current working directory,
        // not against Root.
        ConfigDirectory = EnsureDirectoryExists(GetDirectory("OBNOTIX_CONFIG_DIR", "../config"));
        LogsDirectory = EnsureDirectoryExists(GetDirectory("OBNOTIX_LOG_DIR", "../logs"));
        // Depends on ConfigDirectory, so it must be set after it.
        Mapper1CConfigDirectory = EnsureDirectoryExists(Path.GetFullPath(Path.Combine(ConfigDirectory, "1c")));
        UfClientConfigDirectory = EnsureDirectoryExists(Path.GetFullPath(Path.Combine(ConfigDirectory)));
        DefaultUFClientConfigDirectory = EnsureDirectoryExists(Path.GetFullPath(Path.Combine(InstallDirectory, "ClientConfig")));
        // Depends on LogsDirectory, so it must be set after it.
        CrashReportDirectory = EnsureDirectoryExists(Path.GetFullPath(Path.Combine(LogsDirectory, "crashreports")));
        
        // Resolved against Root, so it can differ from ConfigDirectory when the working directory
        // is not Root.
        BankModulesConfigDirectory = Path.GetFullPath(Path.Combine(Root, "../config"));
        BankModulesStaticContentDirectory = Path.GetFullPath(Path.Combine(Root, "BankModules"));
        StaticContentDirectory = Path.GetFullPath(Path.Combine(Root, "Dict"));
        ProductionCalendarDirectory = Path.GetFullPath(Path.Combine(StaticContentDirectory, "ProductionCalendar"));
    }

    private static string FindBinDirectory()
    {
        // Only the exact value "1" switches to the working directory.
        if (Environment.GetEnvironmentVariable("OBNOTIX_IS_DEV_RUN") == "1")
        {
            return Directory.GetCurrentDirectory();
        }

        return Root;
    }

    private static string GetDirectory(string variableName, string defaultValue)
    {
        var path = Environment.GetEnvironmentVariable(variableName);
        if (string.IsNullOrEmpty(path))
        {
            path = Path.GetFullPath(defaultValue);
            // The message shows the relative default, not the resolved full path.
            Console.WriteLine($"${variableName} is not set, falling back to \"{defaultValue}\"");
        }
        else
        {
            path = Path.GetFullPath(path);
        }

        return path;
    }

    private static string EnsureDirectoryExists(string path)
    {
        // Creates any missing parent folders and does nothing if the folder already exists.
        Directory.CreateDirectory(path);
        return path;
    }
}
