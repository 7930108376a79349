/*
 * Signs data and looks up the head certificate by calling a local agent over HTTPS on 127.0.0.1.
 * GetUrl asks the agent's gate endpoint for the API port once and caches it in _port, and every
 * later request goes to that port's /api base. Each session-bound call goes through SessionPost,
 * which first runs Open to get a session for the profile and cryptography type, stores it in
 * _profileSessions, and then posts the payload with the session id attached. The agent wraps each
 * reply in a status envelope, and any status other than 200 is read again as an error body and
 * thrown as an Exception carrying its message. The public synchronous methods block on these async
 * calls.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data;
using Newtonsoft.Json;
using System.Text;
using RestSharp;
using System.Dynamic;
using System.Threading.Tasks;
using System;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Serilog;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace CYRIBEX.TransitAgent.Security.CYRIBEXCrypto;

public class CYRIBEXCryptoService : ICryptographyService
{
  /// <summary>
  /// Static, so every instance of the service shares one client.
  /// </summary>
  private static readonly HttpClient HttpClient = new();
  /// <summary>
  /// Keyed by GetSessionKey's "type-profile" string, and each Open call overwrites the entry with
  /// the agent's reply.
  /// </summary>
  private readonly Dictionary<string, CYRIBEXCryptoSession> _profileSessions = new();
  /// <summary>
  /// Null until the first GetUrl call. After that it is never queried again, so a new port is only
  /// picked up by a new instance.
  /// </summary>
  private int? _port;

  /// <summary>
  /// Environment variable with the agent's gate port on 127.0.0.1; 48737 when it is not set.
  /// </summary>
  public const string GatePortVariable = "CYRIBEX_CRYPTO_GATE_PORT";

  /// <summary>
  /// Also falls back when the variable is set but is not an integer, for example "abc".
  /// </summary>
  private static int GatePort => int.TryParse(Environment.GetEnvironmentVariable(GatePortVariable), out var port) ? port : 48737;
  
  public ICertificateContent FindCertificate(ICertificateInfo query)
  {
    // Blocks the caller until the "/csp/head" request for the query's profile and type completes.
    var certificate = GetHeadCertFor(query.CYRIBEXCryptoAuth.CyribexCryptoProfile,
      query.CYRIBEXCryptoAuth.CryptographyType).GetAwaiter().GetResult();

    // `??` replaces only null, so an empty surname string is kept and the organization is not
    // used.
    return new CertificateContent
    {
      SerialNumber = certificate.SerialNumber,
      IssuerName = certificate.Issuer.Surname ?? certificate.Issuer.Organization,
      SubjectName = certificate.Subject.Surname ?? certificate.Subject.Organization
    };
  }

  public List<ICertificateContent> ListAvailableCertificates(ICertificateInfo query)
  {
    throw new System.NotImplementedException();
  }

  public string CreateSign(string data, ICertificateInfo query, string signature = null, string pin = null,
    bool transportSigning = false)
  {
    // The data and signature go through unchanged but are labelled base64, so callers must pass
    // base64 text. Only the Content of the returned blob is handed back.
    return Sign(data, query.CYRIBEXCryptoAuth.CyribexCryptoProfile, query.CYRIBEXCryptoAuth.CryptographyType, signature)
      .GetAwaiter().GetResult().Content;
  }

  public string SignXml(SignXmlArguments signXmlArguments, string pinCode)
  {
    throw new System.NotImplementedException();
  }

  public (bool, string[]) VerifyXml(XDocument xml, string xpath = "")
  {
    throw new System.NotImplementedException();
  }

  public (bool, string[]) VerifySign(string sign, string dataToVerify)
  {
    throw new System.NotImplementedException();
  }

  public (string, string) ComputeSignatureParameters(string publicKeyAlgorithm)
  {
    throw new System.NotImplementedException();
  }

  private async Task Open(string profile, CryptographyType cryptographyType)
  {
    var key = GetSessionKey(profile, cryptographyType);
    _profileSessions.TryGetValue(key, out var existingSession);
    // NullValueHandling.Ignore drops Id when no session is cached yet, so the first open sends
    // only the type and profile.
    var jsonString = JsonConvert.SerializeObject(
      new CYRIBEXCryptoSession
      {
        Type = cryptographyType.ToString(),
        Id = existingSession?.Id,
        Profile = profile
      }, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

    var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
    var url = await GetUrl();
    using var response = await HttpClient.PostAsync(url + "/csp/open", content);
    var responseContent = await response.Content.ReadAsStringAsync();

    var session = JsonConvert.DeserializeObject<CYRIBEXCryptoResponse<CYRIBEXCryptoSession>>(responseContent);
    // Success is judged by the Status field in the JSON body, not by the HTTP status code.
    if (session.Status != 200)
    {
      var error = JsonConvert.DeserializeObject<CYRIBEXCryptoResponse<CYRIBEXCryptoErrorContent>>(responseContent);
      throw new Exception($"Failed to open session for profile {key}, reason: {error.Content.Message}");
    }

    // Whatever session the agent returns replaces the cached one, including its id.
    _profileSessions[key] = session.Content;
  }

  public async Task<CYRIBEXCryptoProfiles> GetProfiles()
  {
    var url = await GetUrl();
    using var response = await HttpClient.GetAsync(url + "/csp/profiles");
    return JsonConvert
      .DeserializeObject<CYRIBEXCryptoResponse<CYRIBEXCryptoProfiles>>(await response.Content.ReadAsStringAsync()).Content;
  }

  public async Task<CYRIBEXCryptoCertificate> GetHeadCertFor(string profile, CryptographyType cryptographyType)
  {
    // The body starts empty, so it carries only the "id" that SessionPost adds.
    return await this.SessionPost<CYRIBEXCryptoCertificate>("/csp/head", new ExpandoObject(), profile,
      cryptographyType);
  }

  private async Task<CYRIBEXCryptoCrutchBlob> Sign(string content, string profile, CryptographyType cryptographyType,
    string? signature = null)
  {
    // An ExpandoObject is used so that SessionPost can add an "id" member before serializing.
    dynamic data = new ExpandoObject();
    data.data = new CYRIBEXCryptoCrutchBlob { Content = content, Encoding = "base64" };

    // With no signature, the "signature" key is absent from the JSON altogether.
    if (signature != null)
    {
      data.signature = new CYRIBEXCryptoCrutchBlob { Content = signature, Encoding = "base64" };
    }

    // Every signature is requested as detached.
    data.options = new CYRIBEXCryptoSignOptions { Detached = true };
    return await this.SessionPost<CYRIBEXCryptoCrutchBlob>("/csp/sign", data, profile, cryptographyType);
  }

  private async Task<string> GetUrl()
  {
    if (!_port.HasValue)
    {
      using (var response = await HttpClient.GetAsync($"https://127.0.0.1:{GatePort}/api/gate"))
      {
        var content = await response.Content.ReadAsStringAsync();
        // The envelope's content is the bare port number.
        var portContainer = JsonConvert.DeserializeObject<CYRIBEXCryptoResponse<int>>(content);
        if (portContainer.Status != 200)
        {
          var error = JsonConvert.DeserializeObject<CYRIBEXCryptoResponse<CYRIBEXCryptoErrorContent>>(content);
          throw new Exception("Failed to open port, reason: " + error.Content.Message);
        }

        _port = portContainer.Content;
      }
    }

    return $"https://127.0.0.1:{_port}/api";
  }

  private async Task<TResponse> SessionPost<TResponse>(string path, dynamic data, string profile,
    CryptographyType cryptographyType)
  {
    // Open runs before every request, so each call makes two round trips and refreshes the cached
    // session.
    await Open(profile, cryptographyType);
    var key = GetSessionKey(profile, cryptographyType);

    // This lookup finds an entry because Open either stored the session or threw before reaching
    // here.
    data.id = _profileSessions[key].Id;

    var jsonString = JsonConvert.SerializeObject(data);
    var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
    var url = await GetUrl() + path;

    using var response = await HttpClient.PostAsync(url, content);
    var responseContent = await response.Content.ReadAsStringAsync();

    var result = JsonConvert.DeserializeObject<CYRIBEXCryptoResponse<TResponse>>(responseContent);
    if (result.Status != 200)
    {
      var error = JsonConvert.DeserializeObject<CYRIBEXCryptoResponse<CYRIBEXCryptoErrorContent>>(responseContent);
      // The key in the message identifies the session, for example "T-main".
      throw new Exception($"Failed to request {path} for profile {key}, reason: {error.Content.Message}");
    }

    return result.Content;
  }

  private static string GetSessionKey(string profile, CryptographyType cryptographyType)
  {
    // For profile "main" and a type whose name is T, the key is "T-main".
    return $"{cryptographyType}-{profile}";
  }
  public string Encrypt(string data, params ICertificateInfo[] queries)
  {
    throw new System.NotImplementedException();
  }

  public string Decrypt(string data, ICertificateInfo? query = null)
  {
    throw new System.NotImplementedException();
  }
}
