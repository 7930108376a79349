/*
 * Represents one open Bifit Signer session: each public method posts one endpoint with its
 * parameters and the session id, and returns the typed response. Execute never throws. Any
 * exception from building, sending or decoding a request is logged and turned into a response
 * whose Error has code -1 and the exception message, so callers only check IsFailure. The keystore
 * and key selection calls set state tied to this session id, which later calls such as Sign depend
 * on. Disposing closes the session synchronously.
 */
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Params;
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models.Results;
using RestSharp;
using Serilog;

namespace CYRIBEX.TransitAgent.Security.BifitSigner.Rest;

public class Session : ISession, IDisposable
{
    /// <summary>
    /// Id returned by /session/open; Execute sends it with every request.
    /// </summary>
    private readonly string _sessionId;

    private readonly IBifitRestClient _bifitRestClient;

    public Session(string sessionId, IBifitRestClient bifitRestClient)
    {
        _sessionId = sessionId;
        _bifitRestClient = bifitRestClient;
    }

    public async Task<BifitResponse<KeystoreInfo[]>> ListKeystores(int type, CancellationToken cancellationToken)
    {
        return await Execute<KeystoresListParams, KeystoreInfo[]>("/keystores/list",
            new KeystoresListParams { Type = type, AddWithErrors = false}, cancellationToken);
    }

    public async Task<BifitResponse<KeystoreInfo>> SetKeystore(int type, string id, CancellationToken cancellationToken)
    {
        return await Execute<KeystoreSetParams, KeystoreInfo>("/keystores/current/set", new KeystoreSetParams
            {
                Id = id,
                Type = type,
                CreateNewStore = false
            },
            cancellationToken);
    }

    public async Task<BifitResponse<EmptyResult>> LoginKeystore(string pinCode, CancellationToken cancellationToken)
    {
        return await Execute<LoginKeystoreParams, EmptyResult>("/keystore/login", new LoginKeystoreParams
        {
            PinCode = pinCode
        }, cancellationToken);
    }

    public async Task<BifitResponse<CertInfo[]>> ListCertificates(CancellationToken cancellationToken)
    {
        return await Execute<EmptyParams, CertInfo[]>("/certificates/list", new EmptyParams(), cancellationToken);
    }

    public async Task<BifitResponse<KeyInfo[]>> ListKeys(CancellationToken cancellationToken)
    {
        return await Execute<EmptyParams, KeyInfo[]>("/keys/list", new EmptyParams(), cancellationToken);
    }

    public async Task<BifitResponse<KeyInfo>> SetKeyByCertificate(string certId, CancellationToken cancellationToken)
    {
        return await Execute<SetKeyByCertificateParams, KeyInfo>("/certificate/key/set",
            new SetKeyByCertificateParams { CertId = certId },
            cancellationToken);
    }

    public async Task<BifitResponse<KeyInfo>> SetKey(string keyAlias, CancellationToken cancellationToken)
    {
        return await Execute<SetKeyParams, KeyInfo>("/keys/current/set",
            new SetKeyParams { KeyAlias = keyAlias },
            cancellationToken);
    }

    public async Task<BifitResponse<EmptyResult>> LoginKey(string password, CancellationToken cancellationToken)
    {
        return await Execute<LoginKeyParams, EmptyResult>("/key/login", new LoginKeyParams
        {
            Password = password
        }, cancellationToken);
    }

    public async Task<BifitResponse<string>> Sign(string dataToSign, CancellationToken cancellationToken)
    {
        // Signing uses hex format with ComputeDigest set, and the response result is the signature
        // string.
        return await Execute<SignParams, string>("/key/sign", new SignParams
        {
            DataToSign = dataToSign,
            Format = "hex",
            ComputeDigest = true
            
        }, cancellationToken);
    }

    public async Task<BifitResponse<CmsSignInfo>> ParseCmsSign(string sign, CancellationToken cancellationToken)
    {
        // CMS containers, like certificates in ParseCertificate, are exchanged in hex, the same
        // format Sign requests.
        return await Execute<ParseCmsSignParams, CmsSignInfo>("/pkcs7/parse", new ParseCmsSignParams
        {
            CmsSign = sign,
            Format = "hex"
        }, cancellationToken);
    }

    public async Task<BifitResponse<CertificateProperties>> ParseCertificate(string x509, CancellationToken cancellationToken)
    {
        return await Execute<ParseCertificateParams, CertificateProperties>("/certificate/parse", new ParseCertificateParams
        {
            X509 = x509,
            Format = "hex"
        }, cancellationToken);
    }

    public async Task<BifitResponse<EmptyResult>> SetTimestamp(long timestamp, CancellationToken cancellationToken)
    {
        return await Execute<SetTimestampParams, EmptyResult>("/session/timestamp/set", new SetTimestampParams
        {
            Timestamp = timestamp
        }, cancellationToken);
    }

    public async Task Close(CancellationToken cancellationToken)
    {
        await Execute<EmptyParams, EmptyResult>("/session/close", new EmptyParams(), cancellationToken);
    }

    /// <summary>
    /// Blocks on Close. Because Execute turns every failure into a response that Close ignores,
    /// disposing does not throw even when closing fails.
    /// </summary>
    public void Dispose()
    {
        Close(CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Every call is a POST to a relative URL with a JSON body of sessionId and params, and the
    /// reply is deserialized into a BifitResponse of TResult.
    /// </summary>
    private async Task<BifitResponse<TResult>> Execute<TParams, TResult>(string url, TParams param, CancellationToken cancellationToken)
        where TParams : IParams
    {
        try
        {
            var request = new RestRequest(url, Method.Post).AddJsonBody(new BifitSessionRequest<TParams>
            {
                SessionId = _sessionId,
                Params = param
            });
            return await _bifitRestClient.ExecuteRequest<BifitResponse<TResult>>(request, cancellationToken);
        }
        catch(Exception ex)
        {
            Log.Error(ex, "Не удалось выполнить запрос к Bifit Signer");
            return new BifitResponse<TResult>
            {
                Error = new Error
                {
                    Code = -1,
                    Message = ex.Message
                }
            };
        }
    }
}
