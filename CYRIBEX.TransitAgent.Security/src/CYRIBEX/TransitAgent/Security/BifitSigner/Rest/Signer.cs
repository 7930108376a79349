/*
 * Opens Bifit Signer sessions over the shared REST client. It posts /session/open with Root set to
 * api and IsIBank off, carrying no session id, then wraps the returned string as the id of a new
 * Session that reuses the same client.
 */
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;
using RestSharp;
using Serilog;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

public class Signer : ISigner
{
    private readonly IBifitRestClient _bifitRestClient;

    public Signer(IBifitRestClient bifitRestClient)
    {
        _bifitRestClient = bifitRestClient;
    }

    public async Task<ISession> OpenSession(CancellationToken cancellationToken)
    {
        try
        {
            var result = await _bifitRestClient.ExecuteRequest<BifitResponse<string>>(
                new RestSharp.RestRequest("/session/open", RestSharp.Method.Post).AddJsonBody(
                    new BifitRequest<OpenSessionParams>
                    {
                        Params = new OpenSessionParams
                        {
                            Root = "api",
                            IsIBank = false
                        }
                    }), cancellationToken);

            // A reply with an error becomes a BifitSignerException. The catch below logs it like
            // any transport failure and rethrows it unchanged.
            if (result.IsFailure)
            {
                throw new BifitSignerException("Не удалось установить соединение и открыть сессию с Bifit Signer",
                    result.Error!);
            }

            return new Session(result.Result!, _bifitRestClient);
        }
        catch (Exception e)
        {
            Log.Error(e, "Не удалось установить соединение и открыть сессию с Bifit Signer");
            throw;
        }
    }
}
