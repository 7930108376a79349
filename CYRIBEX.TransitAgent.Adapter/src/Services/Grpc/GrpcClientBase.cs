using Grpc.Net.Client;
using CYRIBEX.TransitAgent.Adapter.Interfaces.SSL;
using Serilog;
using System.Security.Cryptography.X509Certificates;

namespace CYRIBEX.TransitAgent.Adapter.Services.Grpc;

/// <summary>
/// Calls another program of the agent over HTTP/2 with TLS: this program's certificate is the client certificate,
/// and the server is accepted when its serial number is in AllowedServerCertificates (the host name is not checked).
/// </summary>
public abstract class GrpcClientBase
{
    /// <summary>
    /// Address under which the programs of the agent reach each other; the port is appended by the caller.
    /// </summary>
    protected const string Localhost = "https://localhost";

    private readonly ICertificateService _certificates;
    private readonly ILogger _log = Log.ForContext<GrpcClientBase>();

    protected GrpcClientBase(ICertificateService certificates)
    {
        _certificates = certificates ?? throw new ArgumentNullException(nameof(certificates));
    }

    /// <summary>
    /// Opens a channel to address, creates the client with func, runs execute on it and disposes the channel;
    /// a failure is logged with guid and rethrown.
    /// </summary>
    protected async Task<TResponse> ExecuteAsync<TClient, TResponse>(
        string address,
        string guid,
        Func<GrpcChannel, TClient> func,
        Func<TClient, Task<TResponse>> execute)
    {
        var handler = new SocketsHttpHandler
        {
            EnableMultipleHttp2Connections = true
        };
        handler.SslOptions.ClientCertificates = new X509CertificateCollection { _certificates.Certificate };
        handler.SslOptions.RemoteCertificateValidationCallback = (_, certificate, _, _) =>
            certificate != null
            && _certificates.AllowedServerCertificates.Any(sn =>
                string.Equals(certificate.GetSerialNumberString(), sn, StringComparison.InvariantCultureIgnoreCase));

        using var channel = GrpcChannel.ForAddress(address, new GrpcChannelOptions
        {
            HttpHandler = handler,
            DisposeHttpClient = true,
            MaxReceiveMessageSize = null,
            MaxSendMessageSize = null
        });

        try
        {
            return await execute(func(channel));
        }
        catch (Exception ex)
        {
            _log.Error(ex, "gRPC call to {Address} failed, guid: {Guid}", address, guid);
            throw;
        }
    }
}
