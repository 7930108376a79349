using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using System.Security.Cryptography.X509Certificates;

namespace CYRIBEX.TransitAgent.Adapter.Services.SSL;

/// <summary>
/// Loads this program's certificate (certificate.pfx) and the serial numbers of the certificates it accepts from
/// clients (allowed_clients.txt) and servers (allowed_servers.txt), one hexadecimal serial number a line, from the
/// folder of the program's config.json.
/// </summary>
public class CertificateService : ICertificateService
{
    public const string CERTIFICATE_FILE_NAME = "certificate.pfx";
    public const string ALLOWED_CLIENTS_FILE_NAME = "allowed_clients.txt";
    public const string ALLOWED_SERVERS_FILE_NAME = "allowed_servers.txt";
    public const string DEFAULT_PASSWORD = "transit";

    public CertificateService(string directory, string? password = null)
    {
        Certificate = X509CertificateLoader.LoadPkcs12FromFile(
            Path.Combine(directory, CERTIFICATE_FILE_NAME), password ?? DEFAULT_PASSWORD);
        AllowedClientCertificates = ReadSerialNumbers(Path.Combine(directory, ALLOWED_CLIENTS_FILE_NAME));
        AllowedServerCertificates = ReadSerialNumbers(Path.Combine(directory, ALLOWED_SERVERS_FILE_NAME));
    }

    public X509Certificate2 Certificate { get; }
    public string[] AllowedClientCertificates { get; }
    public string[] AllowedServerCertificates { get; }

    /// <summary>
    /// A missing file allows nobody.
    /// </summary>
    private static string[] ReadSerialNumbers(string path) => File.Exists(path)
        ? File.ReadAllLines(path).Select(line => line.Trim()).Where(line => line.Length > 0).ToArray()
        : Array.Empty<string>();
}
