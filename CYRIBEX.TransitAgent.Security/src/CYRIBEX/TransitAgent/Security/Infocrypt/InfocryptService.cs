/*
 * Signs Base64 data with a certificate held on an Infocrypt device reached over HTTP, and lists or
 * finds that device's certificates by serial number. The constructor finds the device URL and a
 * base session id (sid0) in an sslgate.url file. If that fails, the service stays disabled and
 * every query throws. FindCertificate, ListAvailableCertificates and CreateSign each log in with
 * the caller's user id and password to get a session id (sid2), then list certificate ids under it
 * and fetch and parse certificates. For signing, they then run INIT_SIGN_ID, SET_SIGN_DATA_ID,
 * CALC_SIGN_ID and GET_SIGN_D_ID in that order. Every request goes through ExecuteQuery, which
 * rejects any non-OK return code.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration;
using CYRIBEX.TransitAgent.Integration.Http;
using CYRIBEX.TransitAgent.Security.CYRIBEXCrypto.Data;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Cms;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    public sealed class InfocryptService : ICryptographyService, IDisposable
    {
        /// <summary>
        /// Null when construction failed; ExecuteQuery checks _isEnabled before using it, so it is
        /// never touched in that state.
        /// </summary>
        private readonly BaseHttpClient _httpClient;

        /// <summary>
        /// Base session id taken from sslgate.url; only the login query is posted under it.
        /// </summary>
        private readonly string _sid0;
        private readonly bool _isEnabled;

        public ICertificateContent FindCertificate(ICertificateInfo query)
        {
            // Logs in afresh on every call; the sid2 it returns scopes the queries that follow.
            var sid2 = GetSid2Async(query.InfocryptAuth.UserId, query.InfocryptAuth.Password).GetAwaiter().GetResult();
            var certIds = GetCertIdsAsync(sid2).GetAwaiter().GetResult();
            // Select is lazy, so certificates are fetched one request at a time only until the
            // first serial-number match. With no match, First throws InvalidOperationException.
            return certIds.Select(certId => GetCertificateAsync(sid2, certId).GetAwaiter().GetResult())
                .First(cert => cert.SerialNumber == query.SerialNumber);
        }

        public List<ICertificateContent> ListAvailableCertificates(ICertificateInfo query)
        {
            var sid2 = GetSid2Async(query.InfocryptAuth.UserId, query.InfocryptAuth.Password).GetAwaiter().GetResult();
            var certIds = GetCertIdsAsync(sid2).GetAwaiter().GetResult();
            // Fetches and parses every certificate on the device, one request each, in the order
            // of the id list.
            return certIds
                .Select(certId => GetCertificateAsync(sid2, certId).GetAwaiter().GetResult())
                .ToList();
        }

        public string CreateSign(string base64Data, ICertificateInfo query, string signature = null, string pin = null, bool transportSigning = false)
        {
            //получаем sid2 и сертификат
            string sid2 = GetSid2Async(query.InfocryptAuth.UserId, query.InfocryptAuth.Password).GetAwaiter().GetResult();
            // Uses the same lazy search as FindCertificate but keeps the id, not the parsed
            // certificate. No match throws InvalidOperationException before any signing query is
            // sent.
            string certId = GetCertIdsAsync(sid2).GetAwaiter().GetResult().First(id => GetCertificateAsync(sid2, id).GetAwaiter().GetResult().SerialNumber == query.SerialNumber);
            //шлем данные, которые надо подписать
            InitSignIdAsync(sid2).GetAwaiter().GetResult();
            // Data goes after INIT_SIGN_ID and before CALC_SIGN_ID signs it with certId. Each step
            // throws on a non-OK code, which stops the chain.
            SetSignDataIdAsync(sid2, base64Data).GetAwaiter().GetResult();
            CalcSignIdAsync(sid2, certId).GetAwaiter().GetResult();
            //получаем подпись. попадаем в первоначальный диапазон
            string sign = GetSignDIdAsync(sid2).GetAwaiter().GetResult();
            // The Base64 may arrive without its '=' padding, since StringSerializer keeps only the
            // text before a value's first '='. It is re-padded to a multiple of 4: a length of 10
            // gives 10 % 4 = 2, so two '=' make 12.
            if (sign.Length % 4 != 0)
            {
                sign = sign + new string('=', 4 - sign.Length % 4);
            }

            return sign;
        }

        /// <summary>
        /// Verification, XML signing, signature parameters, encryption and decryption are not
        /// offered here; these members throw NotSupportedException.
        /// </summary>
        public (bool isValid, string[] serialNumberSigners) VerifyXml(XDocument xml, string xpath = "")
            => throw new NotSupportedException();

        public (bool isValid, string[] serialNumberSigners) VerifySign(string sign, string dataToVerify)
            => throw new NotSupportedException();

        public string SignXml(SignXmlArguments signXmlArguments, string pinCode)
        => throw new NotSupportedException();

        public (string signatureAlgorithm, string digestAlgorithm) ComputeSignatureParameters(string publicKeyAlgorithm)
            => throw new NotSupportedException();

        public string Encrypt(string data, params ICertificateInfo[] queries)
        => throw new NotSupportedException();

        public string Decrypt(string data, ICertificateInfo query = null)
        => throw new NotSupportedException();


        /// <summary>
        /// Any failure while finding sslgate.url or creating the client is logged as a warning and
        /// leaves the service disabled, so a missing device does not fail construction.
        /// </summary>
        public InfocryptService()
        {
            try
            {
                var (url, sid0) = FindSid0(); // смотрим диск (области дисков)
                _sid0 = sid0;
                // The client posts to paths under the URL found above, with StringSerializer
                // writing and reading the bodies.
                _httpClient = new NonTlsHttpClient(url, new StringSerializer()); //дает возможность выполнения запросов
                _isEnabled = true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "Infocrypt is disabled");
                _isEnabled = false;
            }
        }

        /// <summary>
        /// Environment variable naming a folder searched for sslgate.url before the drive roots.
        /// </summary>
        public const string SslGateFolderVariable = "INFOCRYPT_SSLGATE_DIR";

        private (string Url, string Sid0) FindSid0() // смотрим, что есть sslgate.url на диске
        {
            // Only ready drives are searched, starting at their root directories. If the folder
            // named by INFOCRYPT_SSLGATE_DIR is set and exists, it is put first, so it wins over
            // any drive.
            var folders = DriveInfo.GetDrives().Where(disk => disk.IsReady).Select(disk => disk.RootDirectory);
            if (Environment.GetEnvironmentVariable(SslGateFolderVariable) is { Length: > 0 } folder && Directory.Exists(folder))
            {
                folders = folders.Prepend(new DirectoryInfo(folder));
            }

            foreach (var root in folders)
            {
                // The file name is matched case-insensitively. SingleOrDefault throws if one
                // folder holds two names differing only in case; the constructor catches that and
                // leaves the service disabled.
                var file = root.GetFiles()
                    .SingleOrDefault(a => String.Equals(a.Name, "sslgate.url", StringComparison.InvariantCultureIgnoreCase));
                if (file != null)
                {
                    var fileLines = File.ReadAllLines(file.FullName); //читаем строки, если у файла есть URL=...
                    const string urlKeyword = "url=";
                    foreach (var line in fileLines)
                    {
                        // The "url=" key is matched case-insensitively, but the rest is sliced
                        // from the original line, so its case is kept. The first matching line in
                        // the first file found wins; a file without such a line lets the search
                        // move on to the next folder.
                        if (line.ToLower().StartsWith(urlKeyword))
                        {
                            // Both groups are greedy: "url=A/vpnkeylocal/B/" gives
                            // ("A/vpnkeylocal/", "B"), and "url=A/vpnkeylocal/B/C/" gives sid0
                            // "B/C".
                            var match = Regex.Match(line[urlKeyword.Length..], "(.*)/vpnkeylocal/(.*)/");
                            if (match.Success)
                            {
                                return ($"{match.Groups[1]}/vpnkeylocal/", match.Groups[2].ToString());
                            }
                        }
                    }
                }
            }
            
            // Reached when no folder has a usable line; the constructor turns this into a disabled
            // service.
            throw new Exception("There is no any infocrypt device");
        }

        private async Task<string> GetSid2Async(int userId, string password)
        {
            // Checked before any request, so an out-of-range id never reaches the device.
            if (userId is < 1 or > 5) 
            {
                throw new Exception("Infocrypt user ID must belong to [1..5]");
            }

            // Login is the only query posted under sid0; the sid2 it returns addresses every later
            // query of the same call.
            var loginResult = await ExecuteQuery<LoginRequest, LoginResponse>(_sid0, new LoginRequest()
            {
                Pin = password,
                UserId = userId.ToString(),
            });
            return loginResult.Sid; //из сессии берем sid
        }

        /// <summary>
        /// obj_type 0 asks for the certificate objects. The ids come back separated by ';'. An
        /// empty list string yields no id.
        /// </summary>
        private async Task<string[]> GetCertIdsAsync(string sid2) 
        {
            // получаем ID сертификатов
            var certIdsResult = await ExecuteQuery<ObjIdRequest, ObjIdResponse>(sid2, new ObjIdRequest()
            {
                ObjType = 0,
            });

            // For example, "12;34;" splits into ["12", "34"].
            return certIdsResult.Ids.Split(';', StringSplitOptions.RemoveEmptyEntries); //получаем список сертификатов
        }   
        
        private async Task<string> GetBase64Cert(string sid2, string certId) 
        {
            // получаем инфу о сертификате
            var certInfoResult = await ExecuteQuery<GetCertInfoRequest, GetCertInfoResponse>(sid2, new GetCertInfoRequest()
            {
                CertId = certId,
            });

            return certInfoResult.Base64CertData;
        }

        private async Task<ICertificateContent> GetCertificateAsync(string sid2, string certId)
        {
            var base64Cert = await GetBase64Cert(sid2, certId);

            // Splitting on "\r\n" and then "\n" handles either line ending. Lines containing '-'
            // (such as PEM BEGIN/END markers) and empty lines are dropped, which loses no data
            // because the Base64 alphabet has no '-'.
            var rows = base64Cert.Split("\r\n"); // полученный сертификат бьем на строки 
            var certData = rows.Select(str => str.Split("\n")).SelectMany(a => a).ToList();
            certData.RemoveAll(str => str.Contains('-') || string.IsNullOrEmpty(str)); //отфильтровываем пустые строки, комменты
            base64Cert = string.Join("", certData);

            // Padding may be missing here too; a 1001-character body has 1001 % 4 = 1, so it gets
            // three '=' to reach 1004.
            if (base64Cert.Length % 4 > 0)
            {
                base64Cert += new string('=', 4 - ((base64Cert.Length) % 4)); //добиваем base64 до длины, кратной 4
            }

            var certBytes = Convert.FromBase64String(base64Cert);
            // BouncyCastle parses the DER bytes. Only SerialNumber is taken from the result, as
            // uppercase hex without leading zeros, so serial 255 becomes "FF"; that is the form
            // compared with ICertificateInfo.SerialNumber above.
            var x509Cert = new X509CertificateParser().ReadCertificate(certBytes);
            return new CertificateContent
            {
                SerialNumber = x509Cert.SerialNumber.ToString(16).ToUpperInvariant(),
                IssuerName = null,
                SubjectName = null,
                ValidFromDate = DateTime.MinValue,
                ValidToDate = DateTime.MaxValue
            };
        }
        
        /// <summary>
        /// DataSize must cover the Base64 length of all data sent later, between 4 and 108 per the
        /// InitCtxRequest notes. HasData and HasCertificate are sent as 0.
        /// </summary>
        private async Task<string> InitCtxAsync(string sid2, int dataSize)
        {
            // Если заранее неизвестно, сколько данных нужно будет передать в запросе SET_SIGN_DATA_H_ID,
			// нужно зарезервировать место для них с помощью команды INIT_SIGN_H_ID.
            var initCtxResult = await ExecuteQuery<InitCtxRequest, InitCtxResponse>(sid2, new InitCtxRequest()
            {
                DataSize = dataSize,
                HasData = 0, // подписываемых данных ранее не получали
                HasCertificate = 0, // к подписи ранее сертификат не прикладывали
            });
            return initCtxResult.CtxHandle;
        }

        private async Task AddSignDataAsync(string sid2, string base64Data, string ctxHandle)
        {
            await ExecuteQuery<AddSignDataRequest, AddSignDataResponse>(sid2, new AddSignDataRequest()
            {
                Base64Data = base64Data,
                CtxHandle = ctxHandle,
            });
        }

        private async Task CalcSignAsync(string sid2, string certId, string ctxHandle)
        {
            await ExecuteQuery<CalcSignRequest, CalcSignResponse>(sid2, new CalcSignRequest()
            {
                CertId = certId,
                CtxHandle = ctxHandle,
            });
        }

        private async Task<(string base64HeadOfCMS, string base64SuffixOfCMS)> GetSignAsync(string sid2, string ctxHandle)
        {
            var signResult = await ExecuteQuery<GetSignRequest, GetSignResponse>(sid2, new GetSignRequest()
            {
                CtxHandle = ctxHandle,
            });

            var base64Head = signResult.Base64Head;
            var base64Suffix = signResult.Base64Suffix;
            // добиваем до нужного кратного кол-ва знаков, чтобы base64 успешно конвертился
            if (base64Head.Length % 4 != 0)
            {
                base64Head = base64Head + new string('=', 4 - base64Head.Length % 4);
            }

            if (base64Suffix.Length % 4 != 0)
            {
                base64Suffix = base64Suffix + new string('=', 4 - base64Suffix.Length % 4);
            }

            return (base64Head, base64Suffix);
        }

        private async Task<byte[]> GetSignBytesAsync(string sid2, string ctxHandle)
        {
            var (base64Head, base64Suffix) = await GetSignAsync(sid2, ctxHandle);

            var bytesHead = Convert.FromBase64String(base64Head);
            var bytesSuffix = Convert.FromBase64String(base64Suffix);
            return new CmsSignedData(bytesHead.Concat(bytesSuffix).ToArray())
                .GetSignerInfos().GetSigners().Cast<SignerInformation>().ToList()
                .FirstOrDefault()?.GetSignature() ?? Array.Empty<byte>();
        }

        /// <summary>
        /// Starts a signing operation on the sid2 session; the request carries only its query id.
        /// </summary>
        private async Task InitSignIdAsync(string sid2)
        {
            await ExecuteQuery<InitSignIdRequest, InitSignIdResponse>(sid2, new InitSignIdRequest());
        }

        /// <summary>
        /// Sends the whole Base64 payload in a single SET_SIGN_DATA_ID request.
        /// </summary>
        private async Task SetSignDataIdAsync(string sid2, string base64Data)
        {
            await ExecuteQuery<SetSignDataIdRequest, SetSignDataIdResponse>(sid2, new SetSignDataIdRequest()
            {
                Base64Data = base64Data
            });
        }

        /// <summary>
        /// Asks the device to sign the data sent earlier in this session with certificate certId.
        /// </summary>
        private async Task CalcSignIdAsync(string sid2, string certId)
        {//Вычисление подписи сервером (быстрый запрос)
            await ExecuteQuery<CalcSignIdRequest, CalcSignIdResponse>(sid2, new CalcSignIdRequest()
            {
                CertId = certId
            });
        }

        /// <summary>
        /// Returns the signature as Base64 text that may lack padding; CreateSign re-pads it.
        /// </summary>
        private async Task<string> GetSignDIdAsync(string sid2)
        {//Запрос полученной подписи (быстрый запрос)
            var signResult = await ExecuteQuery<GetSignDIdRequest, GetSignDIdResponse>(sid2, new GetSignDIdRequest());
            return signResult.Base64Data;
        }

        /// <summary>
        /// Called first in every ExecuteQuery, so a disabled service fails with this message before
        /// the null client is reached.
        /// </summary>
        private void EnsureInfocryptIsEnabled()
        {
            if (!_isEnabled)
            {
                throw new Exception("Infocrypt client is disabled");
            }
        }

        private async Task<TResponse> ExecuteQuery<TRequest, TResponse>(string sid, TRequest request) 
        where TRequest : InfocryptRequest
        where TResponse : InfocryptResponse
        {
            EnsureInfocryptIsEnabled();
            // Posts to "{sid}/" relative to the client's base URL; for example, sid2 "X" gives
            // "X/".
            var response = await _httpClient.PostAsync<TRequest, TResponse>($"{sid}/", request);
            // Any return code other than OK throws with the code's name as the message, so callers
            // only ever receive successful responses.
            if (response.ResponseCode != InfocryptResponseCode.OK)
            {
                throw new Exception(response.ResponseCode.ToString());
            }
            return response;
        }

        /// <summary>
        /// Does nothing if construction left the service disabled, since no client was created then.
        /// </summary>
        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
