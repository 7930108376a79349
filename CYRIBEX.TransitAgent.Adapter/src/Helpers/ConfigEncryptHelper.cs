/*
 * Protects secrets in configuration. A single value becomes Base64 text from a machine-scoped
 * protection call with a shared entropy. A connection string swaps its plain Password entry for a
 * PasswordEncrypted entry, and back again. Encrypt and Decrypt are inverses, except that Decrypt
 * trims whitespace; the connection-string methods apply them to the password value only.
 */
using Grpc.Core;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Security.DataProtection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    public static class ConfigEncryptHelper
    {
        public const string PASSWORD_ENCRYPTED_NAME = "PasswordEncrypted";

        public const string PASSWORD_NAME = "Password";

        private const string PASSWORD_GROUP_NAME = "password";

        /// <summary>
        /// Blank input returns null rather than protecting an empty value.
        /// </summary>
        public static string Encrypt(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var entropyString = Entropy.Value;

            return Convert.ToBase64String(CYRIBEXProtectedData.Protect(Encoding.UTF8.GetBytes(value),
               Encoding.UTF8.GetBytes(entropyString), DataProtectionScope.LocalMachine));
        }

        /// <summary>
        /// Non-Base64 input makes FromBase64String throw; unprotecting needs the same entropy and
        /// scope that Encrypt used.
        /// </summary>
        public static string Decrypt(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var data = Convert.FromBase64String(value);
            var entropyString = Entropy.Value;
            var entropy = Encoding.UTF8.GetBytes(entropyString);
            var result = CYRIBEXProtectedData.Unprotect(data, entropy, DataProtectionScope.LocalMachine);
            
            return Encoding.UTF8.GetString(result).Trim();
        }

        /// <summary>
        /// For "Host=db;Password=secret;Port=5432", the password "secret" is protected and the
        /// entry is removed with its semicolon, giving
        /// "Host=db;Port=5432;PasswordEncrypted=&lt;Base64&gt;;".
        /// </summary>
        public static string EncryptConnectionString(string connectionString)
        {
            ArgumentNullException.ThrowIfNull(connectionString);
            
            // This check is case-sensitive, while the password lookup below ignores case.
            var encryptedRegex = $@"\b{PASSWORD_ENCRYPTED_NAME}=(?<password>[^;]+)";
            if (Regex.IsMatch(connectionString, encryptedRegex))
            {
                // Строка подключения уже зашифрована
                return connectionString;
            }

            var passwordMatch = $@"\b{PASSWORD_NAME}=(?<password>[^;]+)";
            var password = Regex.Match(connectionString, passwordMatch, RegexOptions.IgnoreCase).Groups[PASSWORD_GROUP_NAME].Value;

            // A string with no Password entry, or with an empty one, is returned unchanged.
            if (string.IsNullOrEmpty(password))
            {
                return connectionString; 
            }

            var encryptedPassword = Encrypt(password);

            var pattern = $@"\b{PASSWORD_NAME}=[^;]*;?";
            var connectionStringWithoutPassword = ReplaceWithPattern(connectionString, pattern);
            
            return $"{connectionStringWithoutPassword};{PASSWORD_ENCRYPTED_NAME}={encryptedPassword};";
        }

        public static string DecryptConnectionString(string encryptedConnectionString)
        {
            ArgumentNullException.ThrowIfNull(encryptedConnectionString);
            
            // A plain Password entry whose value has two or more characters means the string is
            // taken as not encrypted. "PasswordEncrypted=" does not match, because "=" must follow
            // "Password" directly.
            var notEncryptedRegex = $@"\b{PASSWORD_NAME}=.+[^;]";
            if (Regex.IsMatch(encryptedConnectionString, notEncryptedRegex))
            {
                // Строка не является зашифрованной
                return encryptedConnectionString;
            }

            var passwordMatch = $@"\b{PASSWORD_ENCRYPTED_NAME}=(?<password>[^;]+)";
            var password = Regex.Match(encryptedConnectionString, passwordMatch).Groups[PASSWORD_GROUP_NAME].Value;

            if (string.IsNullOrEmpty(password))
            {
                return encryptedConnectionString; 
            }

            var decryptedPassword = Decrypt(password);
            var pattern = $@"\b{PASSWORD_ENCRYPTED_NAME}=[^;]*;?";
            var connectionStringWithoutEncryptedPassword = ReplaceWithPattern(encryptedConnectionString, pattern);
            
            // Reverses the earlier example: "Host=db;Port=5432;PasswordEncrypted=<Base64>;"
            // becomes "Host=db;Port=5432;Password=secret;".
            return $"{connectionStringWithoutEncryptedPassword};{PASSWORD_NAME}={decryptedPassword};";
        }

        /// <summary>
        /// Removes the matches and any trailing semicolons, so the caller can append ";Key=value;"
        /// without doubling the separator.
        /// </summary>
        private static string ReplaceWithPattern(string connectionString, string pattern)
        {
            return Regex.Replace(connectionString, pattern, string.Empty, RegexOptions.IgnoreCase)
                .TrimEnd(';');
        }
    }
}
