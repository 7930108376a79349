using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;

/// <summary>
/// Stratégie abstraite de traitement des requêtes "Créer les identifiants de l'OAT".
/// Vérifie l'unicité de <see cref="IOrganizationCredentialsDto.ClientId"/> avant création.
/// Les sous-classes fournissent la création concrète de l'entité.
/// </summary>
/// <typeparam name="TUnitOfWork">Type du Unit of Work de l'agent.</typeparam>
/// <typeparam name="TEntity">
/// Type d'entité des identifiants de l'organisation.
/// </typeparam>
/// <typeparam name="TDto">
/// Type du DTO des identifiants de l'organisation.
/// </typeparam>
public abstract class OrganizationCredentialsCreateRequestProcessStrategyBase<TUnitOfWork, TEntity, TDto> : IRequestProcessStrategy
    where TUnitOfWork : IOrganizationCredentialsUnitOfWork<TEntity>
    where TEntity : class, IOrganizationCredentialsEntity
    where TDto : IOrganizationCredentialsDto
{
    /// <summary>
    /// Unit of Work de l'agent.
    /// </summary>
    protected TUnitOfWork UnitOfWork
    {
        get;
    }

    /// <inheritdoc/>
    public AdapterRequestType Type => AdapterRequestType.OrganizationCredentialsCreateRequest;

    /// <summary>
    /// Initialise une nouvelle instance de la stratégie.
    /// </summary>
    /// <param name="unitOfWork">Unit of Work de l'agent.</param>
    protected OrganizationCredentialsCreateRequestProcessStrategyBase(TUnitOfWork unitOfWork)
    {
        UnitOfWork = unitOfWork
                     ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    /// <summary>
    /// Crée une entité de type <typeparamref name="TEntity"/> à partir du DTO.
    /// </summary>
    /// <param name="dto">DTO contenant les identifiants de l'OAT.</param>
    /// <returns>Entité prête à être insérée.</returns>
    protected abstract TEntity CreateEntity(TDto dto);

    /// <inheritdoc/>
    /// <remarks>
    /// Désérialise le payload → DTO.
    /// Vérifie que <see cref="IOrganizationCredentialsDto.ClientId"/> n'est pas nul ou vide.
    /// Lève <see cref="OrganizationCredentialsException.Duplicate"/> si un enregistrement avec
    /// le même <see cref="IOrganizationCredentialsDto.ClientId"/> existe déjà.
    /// Crée l'entité via <see cref="CreateEntity"/>, sauvegarde.
    /// Retourne <see cref="AdapterRequestType.Success"/> sans contenu.
    /// </remarks>
    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        // The payload is read as an upsert request, so the create request shares its content type
        // with any update path; deserialization happens before any validation.
        OrganizationCredentialsUpsertRequestContent request = content.ToModel<OrganizationCredentialsUpsertRequestContent>();
        // The payload is treated as a JToken and converted to TDto; the null-forgiving operator
        // means a null payload result is not checked here, so a null dto fails on the next line.
        TDto dto = request.Payload.ToObject<TDto>()!;

        // Whitespace-only identifiers are rejected as well as null and empty ones, so "  " never
        // reaches the lookup or the insert.
        if (string.IsNullOrWhiteSpace(dto.ClientId))
        {
            throw new OrganizationCredentialsException("Не указан идентификатор клиента");
        }

        // Uniqueness is checked by an exact equality on ClientId before insert; the check and the
        // save are separate steps, so two concurrent requests with the same identifier can both
        // pass it.
        TEntity? existing = await UnitOfWork
                                  .OrganizationCredentialsRepository
                                  .GetEntityAsync(
                                      predicate: e => e.ClientId == dto.ClientId,
                                      cancellationToken: cancellationToken
                                  );

        // Any existing row with this ClientId aborts creation; nothing is overwritten even though
        // the request type is named upsert.
        if (existing is not null)
        {
            throw OrganizationCredentialsException.Duplicate(dto.ClientId);
        }

        // The subclass builds the entity only after validation, so CreateEntity can assume a
        // non-blank, not yet stored ClientId.
        TEntity entity = CreateEntity(dto);

        await UnitOfWork.OrganizationCredentialsRepository.AddAsync(entity: entity, cancellationToken: cancellationToken);
        // Nothing is persisted until SaveAsync; if it fails, the added entity is not committed and
        // the exception propagates to the caller.
        await UnitOfWork.SaveAsync(cancellationToken);

        // A successful create returns only a Success type with no content; the caller gets no
        // identifier or entity back.
        return new AdapterRequestContent
        {
            Type = AdapterRequestType.Success
        };
    }
}
