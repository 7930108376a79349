/*
 * Implements IProtectedData on Linux with ASP.NET Core Data Protection instead of DPAPI. Each call
 * builds a provider for the requested scope and a protector whose purpose is the Base64 form of
 * the entropy, so unprotecting needs the same scope's key ring and the same entropy bytes that
 * protected the data.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.DataProtection;
using CYRIBEX.TransitAgent.Security.CryptoPro;

namespace CYRIBEX.TransitAgent.Security.DataProtection
{
    internal class ProtectedDataLinux : IProtectedData
    {
        public byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            var protector = CreateProtector(optionalEntropy, scope);
            return protector.Protect(userData);
        }

        public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            var protector = CreateProtector(optionalEntropy, scope);
            return protector.Unprotect(encryptedData);
        }

        /// <summary>
        /// The entropy becomes the purpose string, so optionalEntropy must not be null:
        /// Convert.ToBase64String throws on null.
        /// </summary>
        static IDataProtector CreateProtector(byte[] optionalEntropy, DataProtectionScope scope)
            => CreateDataProtectionProvider(scope)
                .CreateProtector(Convert.ToBase64String(optionalEntropy));

        static IDataProtectionProvider CreateDataProtectionProvider(DataProtectionScope scope)
        {
            return scope switch
            {
                DataProtectionScope.CurrentUser => HasHome ? CreateCurrentUserProvider() : CreateLocalMachineProvider(),
                DataProtectionScope.LocalMachine => CreateLocalMachineProvider(),
                _ => throw new ArgumentOutOfRangeException(nameof(scope)),
            };
        }

        static IDataProtectionProvider CreateCurrentUserProvider()
            => DataProtectionProvider.Create("CYRIBEX.TransitAgent");

        /// <summary>
        /// CreateDirectory makes the key directory if it is missing and returns it, so the process
        /// needs rights to create it.
        /// </summary>
        static IDataProtectionProvider CreateLocalMachineProvider()
            => DataProtectionProvider.Create(
                System.IO.Directory.CreateDirectory(LocalMachineKeysDir));

        /// <summary>
        /// A non-blank environment variable overrides the default directory, since Coalesce yields
        /// the first non-blank value.
        /// </summary>
        static string LocalMachineKeysDir
            => Coalesce(
                Environment.GetEnvironmentVariable("CYRIBEX_DATA_PROTECTION_KEYS_DIR"),
                $"/etc/aspnet/DataProtection-Keys/{ProtectedDataLinuxConfig.KeysSubDir}/");

        static bool HasHome
            => !string.IsNullOrWhiteSpace(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));

        static string Coalesce(params string[] values)
            => values.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x))
               ?? string.Empty;
    }
}
