// Stand-in for the CAPICOM Store COM class. A store is a folder of certificate files:
//   $CRYPTOPRO_STORE_DIR/<CurrentUser|LocalMachine>/<StoreName>/*.pfx|*.p12 (certificate + private key)
//                                                              /*.cer|*.crt (certificate only)
// CRYPTOPRO_STORE_DIR defaults to ~/.cryptopro/stores.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace CAPICOM
{
    public sealed class Store : IStore3
    {
        /// <summary>ERROR_FILE_NOT_FOUND as an HRESULT.</summary>
        private const int FileNotFound = unchecked((int)0x80070002);

        private Certificates? _certificates;

        public ICertificates Certificates
            => _certificates ?? throw new COMException("The store is not open", unchecked((int)0x80004005));

        public void Open(CAPICOM_STORE_LOCATION StoreLocation = CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE,
            string StoreName = "My",
            CAPICOM_STORE_OPEN_MODE OpenMode = CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY)
        {
            var folder = Path.Combine(RootFolder, LocationFolder(StoreLocation), StoreName);
            if (!Directory.Exists(folder))
            {
                if (OpenMode.HasFlag(CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_EXISTING_ONLY))
                {
                    throw new COMException($"The store {folder} does not exist", FileNotFound);
                }

                _certificates = new Certificates(Array.Empty<Certificate>());
                return;
            }

            _certificates = new Certificates(Directory.GetFiles(folder)
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(Certificate.TryLoad)
                .Where(c => c != null)
                .Select(c => c!));
        }

        public void Close() => _certificates = null;

        /// <summary>
        /// The folder holding all stores.
        /// </summary>
        internal static string RootFolder
            => Environment.GetEnvironmentVariable("CRYPTOPRO_STORE_DIR") is { Length: > 0 } dir
                ? dir
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cryptopro", "stores");

        /// <summary>
        /// Only the current-user and local-machine locations map to folders here; the memory,
        /// Active Directory and smart card locations that CAPICOM also defines are refused with
        /// E_NOTIMPL.
        /// </summary>
        private static string LocationFolder(CAPICOM_STORE_LOCATION location) => location switch
        {
            CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE => "CurrentUser",
            CAPICOM_STORE_LOCATION.CAPICOM_LOCAL_MACHINE_STORE => "LocalMachine",
            _ => throw new COMException($"Store location {location} is not supported", unchecked((int)0x80004001))
        };

        /// <summary>
        /// Every certificate with a private key in every store, for opening an enveloped message
        /// whose recipient is not named by the caller.
        /// </summary>
        internal static Certificate[] AllWithPrivateKey()
            => Directory.Exists(RootFolder)
                ? Directory.GetFiles(RootFolder, "*", SearchOption.AllDirectories)
                    .Select(Certificate.TryLoad)
                    .Where(c => c != null && c.HasPrivateKey())
                    .Select(c => c!)
                    .ToArray()
                : Array.Empty<Certificate>();

        void IStore3.ReservedSlot1() { }
        void IStore3.ReservedSlot2() { }
        void IStore3.ReservedSlot3() { }
        void IStore3.ReservedSlot4() { }
        void IStore3.ReservedSlot5() { }
        void IStore3.ReservedSlot6() { }
        void IStore3.ReservedSlot7() { }
        void IStore3.ReservedSlot8() { }
    }
}
