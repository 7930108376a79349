/*
 * Names the string keys used in the adapter settings map. Each constant equals its own name except
 * PROXY_USERNAME, whose stored key is PROXY_USER_NAME.
 */
namespace CYRIBEX.TransitAgent.Adapter.Configuration;

public static class DefaultConfigKeys
{
    /// <summary>
    /// Together with GATEWAY_PORT, DB_CONNECTION_STRING and LOG_DIR, one of the four keys
    /// ConfigBase writes to its JSON file; the others are not written there.
    /// </summary>
    public const string CONFIGURATION_PORT = "CONFIGURATION_PORT";
    /// <summary>
    /// ConfigBase builds RequiredExchangeHost as "*:" followed by this key's value.
    /// </summary>
    public const string GRPC_PORT = "GRPC_PORT";
    public const string GATEWAY_PORT = "GATEWAY_PORT";
    /// <summary>
    /// ConfigBase passes this value through DecryptConnectionString in GetConnectionString and
    /// returns null when it is blank.
    /// </summary>
    public const string DB_CONNECTION_STRING = "DB_CONNECTION_STRING";
    public const string DB_SERVER = "DB_SERVER";
    public const string DB_PORT = "DB_PORT";
    public const string DB_NAME = "DB_NAME";
    public const string DB_USER = "DB_USER";
    public const string DB_PASSWORD = "DB_PASSWORD";
    public const string DB_PARAMETERS = "DB_PARAMETERS";
    public const string CLIENT_AUTH_SERVICE_URL = "CLIENT_AUTH_SERVICE_URL";
    public const string CLIENT_SERVICE_URL = "CLIENT_SERVICE_URL";
    public const string CLIENT_REDIRECT_URI = "CLIENT_REDIRECT_URI";
    public const string CLIENT_SCOPE = "CLIENT_SCOPE";
    public const string CLIENT_TIMEOUT_SEC = "CLIENT_TIMEOUT_SEC";
    public const string CLIENT_DISABLE_VALIDATION_SERVER_CERTIFICATE = "CLIENT_DISABLE_VALIDATION_SERVER_CERTIFICATE";
    public const string CLIENT_TOKEN_LIFETIME = "CLIENT_TOKEN_LIFETIME";
    /// <summary>
    /// ConfigBase sets this to InstallDir/logs when the file leaves it empty, and joins terminal
    /// values onto InstallDir.
    /// </summary>
    public const string LOG_DIR = "LOG_DIR";
    public const string USE_PROXY = "USE_PROXY";
    public const string PROXY_CREDENTIAL_TYPE = "PROXY_CREDENTIAL_TYPE";
    public const string PROXY_HOST = "PROXY_HOST";
    public const string PROXY_PORT = "PROXY_PORT";
    public const string PROXY_DOMAIN = "PROXY_DOMAIN";
    /// <summary>
    /// The stored key differs from the constant's name, so lookups must use the constant.
    /// </summary>
    public const string PROXY_USERNAME = "PROXY_USER_NAME";
    public const string PROXY_PASSWORD = "PROXY_PASSWORD";
    public const string COUNT_OF_CONNECTIONS_FOR_SENDING_MESSAGES = "COUNT_OF_CONNECTIONS_FOR_SENDING_MESSAGES";
    public const string COUNT_OF_CONNECTIONS_FOR_REQUESTING_STATUSES = "COUNT_OF_CONNECTIONS_FOR_REQUESTING_STATUSES";
    public const string STATUS_REQUEST_PERIODS = "STATUS_REQUEST_PERIODS";
    public const string MESSAGE_PROCESSING_TIMEOUT_SECONDS = "MESSAGE_PROCESSING_TIMEOUT_SECONDS";
    public const string AUTO_REPEATED_STATUS_REQUEST_COUNT = "AUTO_REPEATED_STATUS_REQUEST_COUNT";
}
