/*
 * Contract for the settings store that ConfigBase implements: a string-keyed indexer, host strings
 * built from port keys, and methods that merge values from the database or the terminal and
 * persist them.
 */
namespace CYRIBEX.TransitAgent.Adapter.Configuration
{
    public interface IConfigBase
    {
        string? this[string key] { get; set; }
        string RequiredConfigurationHost { get; }
        string RequiredExchangeHost { get; }
        bool ContainsKey(string key);
        void EncryptDbPassword();
        string? GetConnectionString();
        Dictionary<string, string> GetDbConfig();
        Dictionary<string, string> GetFileConfig();
        string GetRelativeLogPath();
        bool TryGetValue<T>(string key, out T value) where T : class;
        void Update();
        void UpdateFromDb(Dictionary<string, string> values);
        void UpdateFromTerminal(Dictionary<string, string> values);
    }
}
