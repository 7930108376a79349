/*
 * Keeps the adapter's flat string settings in one concurrent map, loaded from a JSON file at
 * construction and later merged with values from the database or the terminal. Keys on the
 * encrypted list are stored as ciphertext: the indexer encrypts on write and decrypts on read,
 * while UpdateFromDb and the Get*Config methods work on the stored form. Update writes only the
 * four file keys back to the JSON file, so other keys stay in memory and come out through
 * GetDbConfig.
 */
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Common.Extensions;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;

namespace CYRIBEX.TransitAgent.Adapter.Configuration
{
    public class ConfigBase : IConfigBase
    {
        /// <summary>
        /// Placeholder value meaning an encrypted key was not sent; UpdateFromTerminal skips
        /// entries equal to it, so the stored ciphertext stays.
        /// </summary>
        public const string ENCRYPTED = "Encrypted";

        private readonly string _configFilePath;
        private readonly string[] _encryptedKeys;
        private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();
        
        public string? this[string key]
        {
            get
            {
                if (!_values.TryGetValue(key, out var value))
                {
                    return default;
                }

                return _encryptedKeys.Contains(key) ? ConfigEncryptHelper.Decrypt(value) : value;
            }
            set => _values[key] = _encryptedKeys.Contains(key) ? ConfigEncryptHelper.Encrypt(value) : value;
        }

        /// <summary>
        /// Returns false when the key is missing, when the decrypted text converts to null, or when
        /// conversion throws.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)  where T : class
        {
            value = default;
            try
            {
                var jsonValue = this[key];
                value = jsonValue?.ToModel<T>();
                return value != default;
            }
            catch
            {
                return false;
            }
        }

        #region IConfigBase
        
        /// <summary>
        /// For example, CONFIGURATION_PORT "5000" gives "*:5000", and a missing port gives "*:".
        /// </summary>
        public string RequiredConfigurationHost => "*:" + this["CONFIGURATION_PORT"];
        public string RequiredExchangeHost => "*:" + this["GRPC_PORT"];

        /// <summary>
        /// Parent of the directory holding the executing assembly, for example /opt/app/bin/a.dll
        /// gives /opt/app/.
        /// </summary>
        public static string InstallDir => Path.GetFullPath(
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "../"));

        #endregion
        
        #region Constructors

        public ConfigBase(string? configPath, string[]? encryptedKeys = null)
        {
            _encryptedKeys = encryptedKeys ?? Array.Empty<string>();
            // With no path given, reads InstallDir/config/config.json, and File.ReadAllText throws
            // if that file is missing.
            _configFilePath = !string.IsNullOrEmpty(configPath) ? configPath : Path.Combine(InstallDir, "config/config.json");
            
            var configFileContent = File.ReadAllText(_configFilePath, Encoding.UTF8);
            // File values are stored as written, so encrypted keys must already hold ciphertext
            // there; a JSON null yields an empty map.
            _values = new ConcurrentDictionary<string, string>(JsonConvert.DeserializeObject<Dictionary<string, string>>(configFileContent) ?? new Dictionary<string, string>());
            // The default LOG_DIR is set only in memory and reaches the file on the next Update.
            if (string.IsNullOrEmpty(this["LOG_DIR"]))
            {
                this["LOG_DIR"] = Path.Combine(InstallDir, "logs");
            }
        }

        public ConfigBase()
        {
        }

        #endregion
        
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        
        public void UpdateFromDb(Dictionary<string, string> values)
        {
            // Обновляем все значения
            foreach (var key in values.Keys)
            {
                // Bypasses the indexer, so values are stored as given without encryption, the same
                // raw form GetDbConfig returns.
                _values[key] = values[key];
            }
            Update();
        }
        
        public void UpdateFromTerminal(Dictionary<string, string> values)
        {
            // Обновляем все значения кроме зашифрованных
            // Обновлять зашифрованные не надо, т.к. мы их не получаем из UpdateConfig
            foreach (var key in values.Keys)
            {
                if (values[key] != ENCRYPTED)
                    this[key] = values[key];
            }
            
            if (values.ContainsKey("LOG_DIR"))
            {
                // Overrides the value set in the loop: "logs" gives InstallDir/logs, and
                // Path.Combine keeps an absolute value as it is.
                this["LOG_DIR"] = Path.Combine(InstallDir, values["LOG_DIR"]);
            }
            
            Update();
        }
        
        public void Update()
        {
            var str = JsonConvert.SerializeObject(GetFileConfig());  
            File.WriteAllText(_configFilePath, str, Encoding.UTF8);
        }

        public string? GetConnectionString()
        {
            var dbEncryptedConnectionString = this["DB_CONNECTION_STRING"];
            if (string.IsNullOrWhiteSpace(dbEncryptedConnectionString))
            {
                return null;
            }

            return ConfigEncryptHelper.DecryptConnectionString(dbEncryptedConnectionString);
        }

        public void EncryptDbPassword()
        {
            // Replaces the stored string with the output of EncryptConnectionString and saves it
            // to the file at once.
            this["DB_CONNECTION_STRING"] = ConfigEncryptHelper.EncryptConnectionString(this["DB_CONNECTION_STRING"]);
            Update();
        }

        public Dictionary<string, string> GetDbConfig() => new Dictionary<string, string>(_values.ExceptBy(FileKeys, key => key.Key));

        public Dictionary<string, string> GetFileConfig() => FileKeys
            .Where(_values.ContainsKey)
            .ToDictionary(key => key, key => _values[key]);

        /// <summary>
        /// For example, InstallDir /opt/app/ and LOG_DIR /opt/app/logs give "logs".
        /// </summary>
        public string GetRelativeLogPath() => Path.GetRelativePath(InstallDir, this["LOG_DIR"]!);

        /// <summary>
        /// A new array on each access; GRPC_PORT is not among them, so Update never writes it.
        /// </summary>
        private static string[] FileKeys => new[]
        {
            DefaultConfigKeys.GATEWAY_PORT,
            DefaultConfigKeys.CONFIGURATION_PORT,
            DefaultConfigKeys.DB_CONNECTION_STRING,
            DefaultConfigKeys.LOG_DIR
        };
    }
}
