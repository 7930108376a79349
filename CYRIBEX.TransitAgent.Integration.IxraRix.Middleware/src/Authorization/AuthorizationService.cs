/*
 * Gets access tokens for an organization's users from the remote API and records each attempt as a
 * request message. GetPrimaryToken fetches a primary token for a client's stored credentials.
 * AuthorizeAsync exchanges a primary token and its signature for access and refresh tokens,
 * creates or updates the matching user, and returns a serialized exchange message carrying the
 * user hash. AuthorizeWithServerSigningAsync chains the two for server-side clients, signing the
 * primary token with a local certificate in between. Both writing methods save the request and a
 * status history entry in a finally block, so failures are stored along with successes.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Repositories.User;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Models;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Blocker;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http.Model;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Scheduler;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Auth;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using CYRIBEX.TransitAgent.Security;
using System.Net.Http.Json;
using SerilogLog = Serilog.Log;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Authorization;

public class AuthorizationService : IAuthorizationService
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IApiClient _client;
    /// <summary>
    /// Shared collection. AuthorizeAsync blocks an existing user here, pushes the new tokens to it,
    /// and unblocks the user in its finally block.
    /// </summary>
    private readonly BlockingUserCollection _blockingUserCollection;
    private readonly ISchedulerService _schedulerService;
    private readonly Serilog.ILogger _log = SerilogLog.ForContext<AuthorizationService>();

    public AuthorizationService(
        IUnitOfWork unitOfWork,
        IApiClient client,
        BlockingUserCollection blockingUserCollection,
        ISchedulerService schedulerService)
    {
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _blockingUserCollection = blockingUserCollection ?? throw new ArgumentNullException(nameof(blockingUserCollection));
        _schedulerService = schedulerService ?? throw new ArgumentNullException(nameof(schedulerService));
    }

    /// <inheritdoc/>
    public async Task<byte[]> AuthorizeAsync(AdapterPrimaryTokenSignatureContent content,
        CancellationToken cancellationToken = default)
    {
        // Stays null if anything fails before CreateOrUpdateUserAsync returns. The finally block
        // then skips scheduling and unblocks with 0.
        UserEntity? user = null;
        // Only the catch block changes this, to Failed. On success the status written in the
        // finally block is still Processing.
        var status = MessageStatus.Processing;
        string? error = null;

        // Created outside the try so the finally block always has a request to persist, even when
        // the credential lookup throws.
        var request = RequestMessageEntity.CreateDefault(RalmebexMessageType.Authorization);

        try
        {
            var organizationCredentials = await GetOrganizationCredentialsEntityAsync(content.ClientId, cancellationToken);

            var tokenResponse =
                await _client.PostTokenAsync(request, organizationCredentials, content.PrimaryToken, content.Signature,
                    cancellationToken);

            // The access token is decoded as a JWT, and its Sub claim becomes the user hash passed
            // on for lookup.
            var token = tokenResponse.AccessToken.ToModelWithJwt<Token>();
            user = await CreateOrUpdateUserAsync(token.Sub, organizationCredentials.ClientId, tokenResponse, cancellationToken);

            // Only users with a non-zero Id are blocked and get their tokens pushed to the
            // collection. A user that was just added is skipped here.
            if (user.Id != 0)
            {
                await _blockingUserCollection.BlockAsync(user.Id);
                await _blockingUserCollection.UpdateAsync(user.Id, user.AccessToken, user.RefreshToken);
            }

            // Links the request to the user, so the saved request message references whoever was
            // authorized.
            request.User = user;

            // The UserResponse is serialized into the response content. That same blob is wrapped
            // again below as the exchange message content, under a fresh GUID document number.
            request.Response = new ResponseMessageEntity
            {
                MessageType = RalmebexMessageType.AuthorizationSuccess,
                Content = new UserResponse
                {
                    ClientId = user.OrganizationCredentialsClientId,
                    HeadClientId = organizationCredentials.HeadClientId,
                    UserHash = user.Hash
                }.ToBlob()
            };
            return new RalmebexExchangeMessage
            {
                DocumentNumber = Guid.NewGuid().ToString(),
                MessageContent = request.Response.Content,
                MessageType = request.Response.MessageType,
                UserHash = user.Hash
            }.ToBlob();
        }
        catch (Exception exception)
        {
            _log.Error(exception, "An error occurred during process auth query");
            status = MessageStatus.Failed;
            error = exception.Message;
            // Rethrowing keeps the original exception. The finally block still runs and saves a
            // Failed record with the exception message as its description.
            throw;
        }
        finally
        {
            request.Status = status;
            // Uses local time, not UTC, for the history entry.
            request.StatusHistory.Add(new RequestMessageStatusHistoryEventEntity
            {
                Status = status,
                DateTime = DateTime.Now,
                Description = error
            });
            // The inner try/finally releases the block even if the save or the job scheduling
            // throws.
            try
            {
                await _unitOfWork.RequestMessageRepository.AddAsync(request, cancellationToken);
                await _unitOfWork.SaveAsync(cancellationToken);

                // Checked after SaveAsync, so it uses the Id the user has after saving. A
                // refresh-token job is scheduled for that user, passing 300.
                if (user is not null && user.Id != 0)
                {
                    await _schedulerService.AddRefreshTokenJob(user.Id,
                        300, cancellationToken);
                }
            }
            finally
            {
                // This releases the block taken above, also when the save fails, or passes 0 when no
                // user was resolved or the user is new.
                _blockingUserCollection.Unblock(user?.Id ?? 0);
            }
        }
    }

    /// <inheritdoc/>
    public async Task<AdapterPrimaryTokenResponseContent> GetPrimaryToken(string clientId,
        CancellationToken cancellationToken = default)
    {
        // Same bookkeeping as AuthorizeAsync: starts as Processing and is set to Failed only in
        // the catch block.
        var status = MessageStatus.Processing;
        string? error = null;

        var request = RequestMessageEntity.CreateDefault(RalmebexMessageType.Authorization);
        try
        {
            var organizationCredential = await GetOrganizationCredentialsEntityAsync(clientId, cancellationToken);

            // The AccessToken of this response is what callers receive as the primary token.
            var response = await _client.PostPrimaryToken(request, organizationCredential, cancellationToken);

            // AuthMode is returned as its integer value, and the certificate serial number comes
            // from the stored credentials.
            return new AdapterPrimaryTokenResponseContent
            {
                PrimaryToken = response.AccessToken,
                CertificateSerialNumber = organizationCredential.CertificateSerialNumber,
                AuthMode = (int)organizationCredential.AuthMode
            };
        }
        catch (Exception exception)
        {
            _log.Error(exception, "An error occurred during get primary token");
            status = MessageStatus.Failed;
            error = exception.Message;
            throw;
        }
        finally
        {
            request.Status = status;
            request.StatusHistory.Add(new RequestMessageStatusHistoryEventEntity
            {
                Status = status,
                DateTime = DateTime.Now,
                Description = error
            });
            await _unitOfWork.RequestMessageRepository.AddAsync(request, cancellationToken);
            await _unitOfWork.SaveAsync(cancellationToken);
        }
    }

    /// <inheritdoc/>
    public async Task<byte[]> AuthorizeWithServerSigningAsync(string clientId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var organizationCredentials = await GetOrganizationCredentialsEntityAsync(clientId, cancellationToken);

            // Only credentials configured for server-side mode may be signed here. Any other mode
            // fails before a primary token is requested.
            if (organizationCredentials.AuthMode != AuthMode.ServerSide)
            {
                throw new InvalidOperationException(
                    $"Server-side authorization is not available for client '{clientId}' (AuthMode: {organizationCredentials.AuthMode})");
            }

            // GetPrimaryToken saves its own request message, and AuthorizeAsync saves another, so
            // a successful server-side authorization records two request messages.
            var primaryTokenResponse = await GetPrimaryToken(clientId, cancellationToken);
            _log.Information("Primary token received for server-side authorization, client '{ClientId}'", clientId);

            // Looks up the signing certificate in the current user's personal store by the serial
            // number stored with the credentials.
            var certificate = CertificateQueries.GetCryptoProCertificate(
                location: System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser,
                store: System.Security.Cryptography.X509Certificates.StoreName.My,
                serialNumber: organizationCredentials.CertificateSerialNumber);

            // What gets signed is the Base64 of the token's UTF-8 bytes, not the token text. For
            // example, "ab" becomes bytes 0x61 0x62, then "YWI=". AuthorizeAsync still receives
            // the raw token.
            var primaryTokenBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(primaryTokenResponse.PrimaryToken));

            var signature = CryptographyServices.CryptoPro.CreateSign(primaryTokenBase64, certificate);

            _log.Information("Primary token signed on server for client '{ClientId}'", clientId);

            var result = await AuthorizeAsync(new AdapterPrimaryTokenSignatureContent
            {
                ClientId = clientId,
                PrimaryToken = primaryTokenResponse.PrimaryToken,
                Signature = signature
            }, cancellationToken);

            _log.Information("Server-side authorization completed successfully for client '{ClientId}'", clientId);
            return result;
        }
        catch (Exception exception)
        {
            // Failures inside GetPrimaryToken or AuthorizeAsync were already logged there, so they
            // are logged a second time here.
            _log.Error(exception, "An error occurred during server-side authorization");
            throw;
        }
    }

    /// <summary>
    /// Throws a plain Exception when no credentials match the client id. Callers record that in
    /// their catch blocks as a Failed request.
    /// </summary>
    private async Task<OrganizationCredentialsEntity> GetOrganizationCredentialsEntityAsync(string clientId, 
        CancellationToken cancellationToken = default)
    {
        return await _unitOfWork.OrganizationCredentialsRepository.GetEntityAsync(
            o => o.ClientId == clientId, cancellationToken: cancellationToken) ??
               throw new Exception($"Organization credential not found, client id: {clientId}");
    }

    /// <summary>
    /// Create or Update user data
    /// </summary>
    /// <param name="userHash">user hash</param>
    /// <param name="clientId">client Id</param>
    /// <param name="tokenResponse">token</param>
    protected async Task<UserEntity> CreateOrUpdateUserAsync(string userHash, string clientId,
        TokenResponse tokenResponse, CancellationToken cancellationToken = default)
    {
        // Builds the per-client form of the hash. For example, userHash "u1" and clientId "c7"
        // give "u1_c7".
        var hashClientId = string.Join('_', userHash, clientId);

        // Loads users whose Hash is either the plain form or the per-client form, so both variants
        // are found in one query.
        var entities = await _unitOfWork.UserRepository.GetEntitiesAsync(predicate: u => 
            new[] { userHash, hashClientId }.Contains(u.Hash), cancellationToken: cancellationToken);

        // An existing user counts as a match only if it is already bound to this client, whichever
        // hash form it carries.
        var user = entities.FirstOrDefault(u => u.OrganizationCredentialsClientId == clientId); 
        if (user != null)
        {
            user.AccessToken = tokenResponse.AccessToken;
            user.RefreshToken = tokenResponse.RefreshToken;
            user.OrganizationCredentialsClientId = clientId;
            _unitOfWork.UserRepository.Update(user);
        }
        else
        {
            // If the plain hash already belongs to a user of another client, the new user takes
            // the suffixed hash. For example, "u1" exists for client c3, so signing in through c7
            // creates "u1_c7".
            var newUserHash = (entities.FirstOrDefault(u => u.Hash == userHash) != null) ? hashClientId : userHash;
            user = new UserEntity
            {
                Hash = newUserHash,
                AccessToken = tokenResponse.AccessToken,
                RefreshToken = tokenResponse.RefreshToken,
                OrganizationCredentialsClientId = clientId
            };

            // Only added to the unit of work here. The caller's SaveAsync commits it.
            await _unitOfWork.UserRepository.AddAsync(user, cancellationToken);            
        }

        return user;
    }
}
