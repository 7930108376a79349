/*
 * Reads X.509 certificates from the current user's certificate store, either listing every
 * distinct certificate or returning one by serial number. Both methods walk the same fixed array
 * of store locations, open each store with OpenExistingOnly and close it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace CYRIBEX.TransitAgent.Security;

public class InstalledCertificateService : IInstalledCertificateService
{
    /// <summary>
    /// Only CurrentUser is searched; if more locations are added, earlier ones win on duplicate
    /// serials and on lookup.
    /// </summary>
    private readonly StoreLocation[] _storeLocations = new[] { StoreLocation.CurrentUser };

    public ICollection<X509Certificate2> ListAvailableCertificates()
    {
        var results = new List<X509Certificate2>();
        foreach (var storeLocation in _storeLocations)
        {
            var store = new X509Store(storeLocation);

            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                foreach (var cert in store.Certificates)
                {
                    // Keeps only the first certificate seen for each serial number, compared
                    // case-insensitively, by scanning everything collected so far.
                    if (results.All(x => !string.Equals(x.SerialNumber, cert.SerialNumber, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        results.Add(cert);
                    }
                }
            }
            finally
            {
                store.Close();
            }
        }

        return results;
    }

    public X509Certificate2? GetCertificateBySerialNumber(string serialNumber)
    {
        if (string.IsNullOrWhiteSpace(serialNumber))
        {
            return null;
        }

        foreach (var storeLocation in _storeLocations)
        {
            var store = new X509Store(storeLocation);

            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                // With validOnly false, expired or untrusted certificates also match; only the
                // first match is returned.
                var resultCollection = store.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber, false);
                if (resultCollection.Any())
                {
                    return resultCollection.First();
                }
            }
            finally
            {
                store.Close();
            }
        }

        return null;
    }
}
