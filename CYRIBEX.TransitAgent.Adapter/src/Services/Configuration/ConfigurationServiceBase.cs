/*
 * Serves an adapter's settings to the terminal and writes the terminal's changes back.
 * GetConfigControls serializes a description of the settings page built from the current
 * IConfigBase, showing secrets as ConfigBase.ENCRYPTED. UpdateConfigAsync rebuilds the connection
 * string from its separate pieces, hands the values to the config object and, when a database is
 * configured, upserts the database-held settings into its table. Restart cancels the current
 * cancellation source and installs a new one, which makes the host loop in App build a new host.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Configuration;
using CYRIBEX.TransitAgent.Localization;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using System.Data.Common;
using System.Globalization;

namespace CYRIBEX.TransitAgent.Adapter.Services.Configuration;

/// <summary>
/// The settings of one program as the terminal sees them: its identity, the controls of its settings page, the
/// update of its settings (file keys to config.json, the rest to the "config" table) and the restart token.
/// The database connection is edited in pieces (DB_SERVER ... DB_PARAMETERS) and stored as DB_CONNECTION_STRING.
/// </summary>
public class ConfigurationServiceBase : IConfigurationService
{
    /// <summary>
    /// Pieces of DB_CONNECTION_STRING shown on the settings page, with their connection string keywords.
    /// </summary>
    private static readonly (string Key, string Keyword)[] DbParts =
    {
        (DefaultConfigKeys.DB_SERVER, "Host"),
        (DefaultConfigKeys.DB_PORT, "Port"),
        (DefaultConfigKeys.DB_NAME, "Database"),
        (DefaultConfigKeys.DB_USER, "Username"),
        (DefaultConfigKeys.DB_PASSWORD, "Password"),
    };

    /// <summary>
    /// Null when the program keeps no settings in a database; UpdateConfigAsync then only updates
    /// the config object.
    /// </summary>
    private readonly Func<IConfigBase, IConfigUnitOfWork>? _configUnitOfWorkFactory;
    /// <summary>
    /// Replaced on each Restart; a running host holds the token of the source that was current when
    /// it started.
    /// </summary>
    private CancellationTokenSource _cts = new();

    public ConfigurationServiceBase(
        int adapterId,
        string title,
        string enTitle,
        string[]? encryptedKeys = null,
        Func<IConfigBase, IConfigUnitOfWork>? configUnitOfWorkFactory = null)
    {
        AdapterId = adapterId;
        Title = title;
        EnTitle = enTitle;
        // Without an explicit array, only PROXY_PASSWORD counts as encrypted; a given array
        // replaces this default rather than adding to it.
        EncryptedKeys = encryptedKeys ?? new[] { DefaultConfigKeys.PROXY_PASSWORD };
        _configUnitOfWorkFactory = configUnitOfWorkFactory;
    }

    public int AdapterId { get; }
    public string Title { get; }
    public string EnTitle { get; }
    /// <summary>
    /// Example: under "en-US" the two-letter name is "en" and EnTitle is returned; any other
    /// language, including the invariant culture, gives Title.
    /// </summary>
    public string ActualTitle => CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en" ? EnTitle : Title;
    public string[] EncryptedKeys { get; }

    public virtual Task<string> GetConfigControls(IConfigBase config, IStringLocalizer<SharedLocalization> localizer,
        CancellationToken cancellationToken = default)
    {
        // The controls are serialized with Newtonsoft.Json as a dictionary keyed by group or
        // setting name.
        return Task.FromResult(JsonConvert.SerializeObject(CreateControls(config, localizer)));
    }

    public Task UpdateConfigAsync(IConfigBase config, string newConfigJson, CancellationToken cancellationToken = default)
    {
        // A JSON null is treated as an empty update; malformed JSON throws from DeserializeObject.
        var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(newConfigJson) ?? new Dictionary<string, string>();
        return UpdateConfigAsync(config, values, cancellationToken);
    }

    /// <summary>
    /// Applies the terminal's values ("Encrypted" keeps a secret as it is) and writes the file keys to
    /// config.json; when a database is configured, all other keys are saved to its "config" table.
    /// </summary>
    public virtual async Task UpdateConfigAsync(IConfigBase config, Dictionary<string, string> values,
        CancellationToken cancellationToken = default)
    {
        // Copied so that removing the database pieces below leaves the caller's dictionary
        // unchanged.
        values = new Dictionary<string, string>(values);
        // The connection string is rebuilt only when at least one piece was sent and no whole
        // DB_CONNECTION_STRING; a whole string sent directly wins, and the pieces are then
        // dropped.
        if (!values.ContainsKey(DefaultConfigKeys.DB_CONNECTION_STRING) && DbParts.Any(part => values.ContainsKey(part.Key)))
        {
            // Starting from the current connection string keeps every piece the terminal left out
            // at its stored value.
            var parts = SplitConnectionString(config.GetConnectionString());
            foreach (var (key, _) in DbParts.Append((DefaultConfigKeys.DB_PARAMETERS, string.Empty)))
            {
                // The password is overwritten only when SecretHelper.IsChanged accepts the sent
                // value, so the placeholder shown on the page can leave the stored password as it
                // is.
                if (values.TryGetValue(key, out var value) && (key != DefaultConfigKeys.DB_PASSWORD || SecretHelper.IsChanged(value)))
                {
                    parts[key] = value;
                }
            }

            // Example: current "Host=db0;Database=ta" and a sent DB_SERVER "db1" give a string
            // with Host=db1 and Database=ta.
            values[DefaultConfigKeys.DB_CONNECTION_STRING] = JoinConnectionString(parts);
        }

        // The pieces are removed on every path, even when a whole string was sent, so they never
        // reach UpdateFromTerminal as settings of their own.
        foreach (var (key, _) in DbParts)
        {
            values.Remove(key);
        }

        values.Remove(DefaultConfigKeys.DB_PARAMETERS);

        // Applied before the database check so that the check and the unit of work below use the
        // connection string set in this call.
        config.UpdateFromTerminal(values);

        // A connection string cleared in this call skips the database write.
        if (_configUnitOfWorkFactory == null || string.IsNullOrWhiteSpace(config.GetConnectionString()))
        {
            return;
        }

        using var unitOfWork = _configUnitOfWorkFactory(config);
        // Migrates first, so the config table exists on a database that was only just configured.
        await unitOfWork.MigrateAsync(cancellationToken);
        // Rows are read with asNoTracking left false and changed below only by assigning Value, so
        // saving them relies on the repository's change tracking; a duplicate key in the table
        // makes ToDictionary throw.
        var stored = (await unitOfWork.ConfigRepository.GetEntitiesAsync(cancellationToken: cancellationToken))
            .ToDictionary(entity => entity.Key!);
        // Upsert: keys already in the table take the new value and other keys are added; rows
        // whose key GetDbConfig no longer returns stay as they are.
        foreach (var pair in config.GetDbConfig())
        {
            if (stored.TryGetValue(pair.Key, out var entity))
            {
                entity.Value = pair.Value;
            }
            else
            {
                await unitOfWork.ConfigRepository.AddAsync(ConfigPropertyEntity.Map(pair), cancellationToken);
            }
        }

        await unitOfWork.SaveAsync(cancellationToken);
    }

    /// <summary>
    /// Callers must fetch the token for each run, since Restart replaces the source behind it.
    /// </summary>
    public CancellationToken GetToken() => _cts.Token;

    /// <summary>
    /// Cancels the token of the running host; GetToken then hands out the token of the next run.
    /// </summary>
    public void Restart()
    {
        // The source is swapped before cancelling, so a GetToken call that follows the
        // cancellation already gets the new, uncancelled token.
        var previous = Interlocked.Exchange(ref _cts, new CancellationTokenSource());
        previous.Cancel();
    }

    /// <summary>
    /// Returns no templates unless a program overrides this method.
    /// </summary>
    public virtual AdapterConfigTemplate[] GetTemplates(IStringLocalizer<SharedLocalization> localizer)
    {
        return Array.Empty<AdapterConfigTemplate>();
    }

    /// <summary>
    /// The settings page: ports, database, proxy, bank client and log folder; a program adds its own groups.
    /// </summary>
    protected virtual Dictionary<string, ConfigControl> CreateControls(IConfigBase config, IStringLocalizer<SharedLocalization> localizer)
    {
        // The database controls are filled from the connection string, since the pieces exist only
        // on this page and are not stored as settings.
        var db = SplitConnectionString(config.GetConnectionString());
        return new Dictionary<string, ConfigControl>
        {
            ["PORTS"] = Group(localizer, "PORTS",
                Field(config, localizer, DefaultConfigKeys.CONFIGURATION_PORT, required: true),
                Field(config, localizer, DefaultConfigKeys.GRPC_PORT),
                Field(config, localizer, DefaultConfigKeys.GATEWAY_PORT)),
            ["DATABASE"] = Group(localizer, "DATABASE",
                DbParts.Select(part => new KeyValuePair<string, ConfigControl>(part.Key, new ConfigControl
                {
                    Title = localizer[part.Key].Value,
                    Type = part.Key == DefaultConfigKeys.DB_PASSWORD ? ConfigControlType.Password : ConfigControlType.Field,
                    Value = part.Key == DefaultConfigKeys.DB_PASSWORD && !string.IsNullOrEmpty(db[part.Key]) ? ConfigBase.ENCRYPTED : db[part.Key]
                })).Append(new KeyValuePair<string, ConfigControl>(DefaultConfigKeys.DB_PARAMETERS, new ConfigControl
                {
                    Title = localizer[DefaultConfigKeys.DB_PARAMETERS].Value,
                    Type = ConfigControlType.Field,
                    Value = db[DefaultConfigKeys.DB_PARAMETERS],
                    Advanced = true
                })).ToArray()),
            ["PROXY"] = Group(localizer, "PROXY",
                Field(config, localizer, DefaultConfigKeys.USE_PROXY, ConfigControlType.Boolean),
                Select(config, localizer, DefaultConfigKeys.PROXY_CREDENTIAL_TYPE, Enum.GetNames<ProxyCredentialType>()),
                Field(config, localizer, DefaultConfigKeys.PROXY_HOST),
                Field(config, localizer, DefaultConfigKeys.PROXY_PORT),
                Field(config, localizer, DefaultConfigKeys.PROXY_USERNAME),
                Field(config, localizer, DefaultConfigKeys.PROXY_PASSWORD, ConfigControlType.Password),
                Field(config, localizer, DefaultConfigKeys.PROXY_DOMAIN)),
            ["CLIENT"] = Group(localizer, "CLIENT",
                Field(config, localizer, DefaultConfigKeys.CLIENT_TIMEOUT_SEC),
                Field(config, localizer, DefaultConfigKeys.CLIENT_DISABLE_VALIDATION_SERVER_CERTIFICATE, ConfigControlType.Boolean)),
            [DefaultConfigKeys.LOG_DIR] = new ConfigControl
            {
                Title = localizer[DefaultConfigKeys.LOG_DIR].Value,
                Type = ConfigControlType.Field,
                Value = config.ContainsKey(DefaultConfigKeys.LOG_DIR) ? config.GetRelativeLogPath() : null,
                Advanced = true
            }
        };
    }

    /// <summary>
    /// Wraps controls under a localized title; a key repeated in controls makes ToDictionary throw.
    /// </summary>
    protected static ConfigControl Group(IStringLocalizer<SharedLocalization> localizer, string title,
        params KeyValuePair<string, ConfigControl>[] controls) => new()
    {
        Title = localizer[title].Value,
        Type = ConfigControlType.Group,
        Controls = controls.ToDictionary(pair => pair.Key, pair => pair.Value)
    };

    /// <summary>
    /// A control holding the value of key; an encrypted key or a password shows "Encrypted" instead of its value.
    /// </summary>
    protected KeyValuePair<string, ConfigControl> Field(IConfigBase config, IStringLocalizer<SharedLocalization> localizer,
        string key, ConfigControlType type = ConfigControlType.Field, bool required = false)
    {
        // A hidden value shows only whether the key is set: ENCRYPTED when present, null when
        // absent.
        var hidden = type == ConfigControlType.Password || EncryptedKeys.Contains(key);
        return new KeyValuePair<string, ConfigControl>(key, new ConfigControl
        {
            Title = localizer[key].Value,
            Type = type,
            IsRequired = required,
            Value = hidden ? (config.ContainsKey(key) ? ConfigBase.ENCRYPTED : null) : config[key]
        });
    }

    /// <summary>
    /// Each option's value is the raw name and only its label is localized; for
    /// PROXY_CREDENTIAL_TYPE these are the ProxyCredentialType enum names.
    /// </summary>
    protected static KeyValuePair<string, ConfigControl> Select(IConfigBase config, IStringLocalizer<SharedLocalization> localizer,
        string key, string[] options) => new(key, new ConfigControl
    {
        Title = localizer[key].Value,
        Type = ConfigControlType.Select,
        Value = config[key],
        Options = options.Select(option => new ConfigControl.SelectOption { Label = localizer[option].Value, Value = option }).ToArray()
    });

    /// <summary>
    /// Splits a connection string into DB_SERVER, DB_PORT, DB_NAME, DB_USER, DB_PASSWORD and the remaining
    /// keywords as DB_PARAMETERS.
    /// </summary>
    protected static Dictionary<string, string> SplitConnectionString(string? connectionString)
    {
        // A null string is read as empty and gives empty pieces; a malformed string throws from
        // DbConnectionStringBuilder. Example: "Host=db;Port=5432;Timeout=15" gives DB_SERVER "db",
        // DB_PORT "5432", empty name, user and password, and DB_PARAMETERS holding only the
        // Timeout pair.
        var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
        var parts = DbParts.ToDictionary(part => part.Key,
            part => builder.TryGetValue(part.Keyword, out var value) ? Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty : string.Empty);
        // The known keywords are removed, so DB_PARAMETERS keeps only what the page has no field
        // for.
        foreach (var (_, keyword) in DbParts)
        {
            builder.Remove(keyword);
        }

        parts[DefaultConfigKeys.DB_PARAMETERS] = builder.ConnectionString;
        return parts;
    }

    /// <summary>
    /// Inverse of SplitConnectionString: it starts from DB_PARAMETERS and sets each non-blank piece
    /// under its keyword. A blank piece is skipped, so clearing a field drops that keyword unless
    /// DB_PARAMETERS also carries it.
    /// </summary>
    protected static string JoinConnectionString(Dictionary<string, string> parts)
    {
        var builder = new DbConnectionStringBuilder
        {
            ConnectionString = parts.GetValueOrDefault(DefaultConfigKeys.DB_PARAMETERS) ?? string.Empty
        };
        foreach (var (key, keyword) in DbParts)
        {
            if (!string.IsNullOrWhiteSpace(parts.GetValueOrDefault(key)))
            {
                builder[keyword] = parts[key];
            }
        }

        return builder.ConnectionString;
    }
}
