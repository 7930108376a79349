/*
 * Template for updating one organization's credentials record. It reads the request blob, turns
 * its JSON payload into the adapter's DTO type, finds the entity by client id, and overwrites
 * selected fields. A subclass hook applies adapter-specific fields before the entity is marked
 * updated and saved through the unit of work. Success is reported with a bare Success response; a
 * missing client id or a missing record throws OrganizationCredentialsException.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;

public abstract class OrganizationCredentialsUpdateRequestProcessStrategyBase<TUnitOfWork, TEntity, TDto>(TUnitOfWork unitOfWork) 
    : IRequestProcessStrategy
    where TUnitOfWork : IOrganizationCredentialsUnitOfWork<TEntity>
    where TEntity : class, IOrganizationCredentialsEntity
    where TDto : IOrganizationCredentialsDto
{
    protected TUnitOfWork UnitOfWork { get; } = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));

    public AdapterRequestType Type => AdapterRequestType.OrganizationCredentialsUpdateRequest;

    /// <summary>
    /// Null by default, so no related data is loaded. Subclasses list navigation properties here
    /// when ApplyAdapterSpecificUpdate needs them.
    /// </summary>
    protected virtual string[] IncludeProperties => null;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        var request = content.ToModel<OrganizationCredentialsUpsertRequestContent>();

        var dto = request.Payload.ToObject<TDto>();

        // The request-level ClientId wins; the DTO's ClientId is used only when the request's is
        // blank. If both are blank, the request is rejected.
        var clientId = string.IsNullOrWhiteSpace(request.ClientId) ? dto.ClientId : request.ClientId;
        if (string.IsNullOrWhiteSpace(clientId))
            throw new OrganizationCredentialsException("Не указан идентификатор клиента");

        var entity = await UnitOfWork.OrganizationCredentialsRepository.GetEntityAsync(e => e.ClientId == clientId,
            IncludeProperties, cancellationToken);
        if (entity is null)
            throw OrganizationCredentialsException.NotFound(clientId);

        // The stored secret is replaced only when SecretHelper reports the incoming value as
        // changed; otherwise the existing secret is kept.
        if (IsSecretChanged(dto.ClientSecret))
            entity.ClientSecret = dto.ClientSecret;

        // Description is always overwritten, so a null or empty value in the DTO clears it.
        entity.Description = dto.Description;

        // Runs after the common fields and before Update and SaveAsync, so anything set here is
        // saved in the same call.
        ApplyAdapterSpecificUpdate(entity, dto);

        UnitOfWork.OrganizationCredentialsRepository.Update(entity);

        await UnitOfWork.SaveAsync(cancellationToken);

        return new AdapterRequestContent { Type = AdapterRequestType.Success };
    }

    protected virtual void ApplyAdapterSpecificUpdate(TEntity entity, TDto dto)
    {
    }

    protected static bool IsSecretChanged(string value) => SecretHelper.IsChanged(value);
}
