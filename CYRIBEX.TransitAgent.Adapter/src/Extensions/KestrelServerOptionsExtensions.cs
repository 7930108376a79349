/*
 * Sets up the Kestrel endpoints. HTTPS defaults require a client certificate, which is accepted by
 * its serial number. A configuration endpoint always listens, and a gRPC messaging endpoint is
 * added only outside configuration mode. Both endpoints use HTTP/2 over HTTPS with the service
 * certificate on all interfaces. A missing port stops startup with an exception.
 */
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using Serilog;

namespace CYRIBEX.TransitAgent.Adapter.Extensions
{
    public static class KestrelServerOptionsExtensions
    {
        public static void Setup(this KestrelServerOptions options,
            IConfigBase config,
            ICertificateService certificates,
            bool configurationMode)
        {
            ArgumentNullException.ThrowIfNull(config, nameof(config));

            // Без этой опции пока не работает отправка файлов.
            options.Limits.MaxRequestBodySize = null;
            // HTTPS defaults are set before the Listen calls, since each UseHttps picks them up
            // when it runs.
            options.ConfigureHttpsDefaults(c =>
            {
                c.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
                c.ClientCertificateValidation = (certificate, chain, policyErrors) =>
                {
                    // A client certificate passes only if its serial number, as a hex string,
                    // equals one of the allowed serials, ignoring case.
                    return certificates.AllowedClientCertificates.Any(sn =>
                            string.Equals(certificate.GetSerialNumberString(), sn, StringComparison.InvariantCultureIgnoreCase));
                };
            });

            if (string.IsNullOrWhiteSpace(config["CONFIGURATION_PORT"]))
            {
                Log.Information("Configuration port required");
                // A blank or missing port is logged, then a NullReferenceException with a Russian
                // message is thrown.
                throw new NullReferenceException("Порт для настройки является обязательным");
            }

            // A non-numeric value makes int.Parse throw a FormatException, which is not caught
            // here.
            var configurationPort = int.Parse(config["CONFIGURATION_PORT"], CultureInfo.InvariantCulture);
            options.Listen(IPAddress.Any, configurationPort,
                listenOptions =>
                {
                    listenOptions.Protocols = HttpProtocols.Http2;
                    listenOptions.UseHttps(certificates.Certificate);
                });
            
            Log.Information("Now listening for configuration on: {Address}", $"{IPAddress.Any}:{configurationPort}");
            
            // In configuration mode only the configuration endpoint listens; otherwise the gRPC
            // endpoint is added with the same certificate.
            if (!configurationMode)
            {
                SetupConfigured(options, config, certificates.Certificate);
            }
        }

        private static void SetupConfigured(
            this KestrelServerOptions options,
            IConfigBase config,
            X509Certificate2 certificate)
        {
            if (string.IsNullOrWhiteSpace(config["GRPC_PORT"]))
            {
                Log.Information("Listener gRPC port required");
                throw new NullReferenceException("Порт для gRPC является обязательным");
            }

            // Parse and Listen failures for the gRPC port are logged and rethrown, so setup still
            // fails.
            try
            {
                var grpcPort = int.Parse(config["GRPC_PORT"], CultureInfo.InvariantCulture );
                options.Listen(IPAddress.Any, grpcPort, listenOptions =>
                {
                    listenOptions.Protocols = HttpProtocols.Http2;
                    listenOptions.UseHttps(certificate);
                });

                Log.Information("Now listening for messaging on: {Address}", $"{IPAddress.Any}:{grpcPort}");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error https listening initialization");
                throw;
            }
        }
    }
}
