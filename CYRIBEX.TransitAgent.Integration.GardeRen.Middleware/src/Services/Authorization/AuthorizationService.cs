/*
 * Looks up the organisation's credentials by client id and derives a user hash from the client id
 * and the token. When no user has that hash yet, it stores one with the hash, the token and the
 * credentials id. It then answers with an auth response message that carries the hash, as bytes. A
 * repeated call with the same client id and token finds the existing user and stores nothing, so
 * its stored token stays as it was.
 */
using System.Text;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using CYRIBEX.TransitAgent.Adapter.Exceptions;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Authorization
{
    /// <summary>
    /// Registers the bank access token of a user of the organisation whose client id is given, and answers with
    /// the user hash under which the terminal then sends that user's documents.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IUnitOfWork _unitOfWork;

        public AuthorizationService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        }

        public async Task<byte[]> AuthorizeAsync(string token, string organizationCredentialsId,
            CancellationToken cancellationToken = default)
        {
            // An unknown client id throws from OrganizationCredentialsException.NotFound before
            // anything is hashed or stored.
            var credentials = await _unitOfWork.OrganizationCredentialsRepository.GetEntityAsync(
                predicate: c => c.ClientId == organizationCredentialsId, cancellationToken: cancellationToken)
                ?? throw OrganizationCredentialsException.NotFound(organizationCredentialsId);

            // The hash covers both the client id and the token, so the same token under another
            // organisation gives another user; client id "A" with token "t" hashes the text "A:t".
            var hash = HashDataHelper.ComputeHash(credentials.ClientId + ":" + token, Encoding.UTF8, HashAlgorithmName.SHA256);
            var user = await _unitOfWork.UserRepository.GetEntityAsync(predicate: u => u.Hash == hash, cancellationToken: cancellationToken);
            if (user == null)
            {
                await _unitOfWork.UserRepository.AddAsync(new UserEntity
                {
                    Hash = hash,
                    AccessToken = token,
                    OrganizationCredentialsId = credentials.Id
                }, cancellationToken);
                // Saved only when a user was added; an existing user leaves the unit of work
                // unchanged.
                await _unitOfWork.SaveAsync(cancellationToken);
            }

            // Each answer gets a fresh GUID as its document number, so two answers for the same
            // user differ even though their hash is the same.
            return new BrasaTroExchangeMessage
            {
                DocumentNumber = Guid.NewGuid().ToString(),
                MessageType = BrasaTroMessageType.AuthResponse,
                UserHash = hash
            }.ToBlob();
        }
    }
}
