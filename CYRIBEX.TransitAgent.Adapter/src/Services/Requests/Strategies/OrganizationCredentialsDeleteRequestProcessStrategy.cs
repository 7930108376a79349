using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;

/// <summary>
/// Стратегия обработки запросов «Удалить идентификационные данные ОД».
/// Generic-класс: удаляет любую реализацию <see cref="IOrganizationCredentialsEntity"/> по ClientId через
/// <typeparamref name="TUnitOfWork"/>.
/// </summary>
/// <typeparam name="TUnitOfWork">Тип Unit of Work.</typeparam>
/// <typeparam name="TEntity">Тип сущности учётных данных.</typeparam>
public class OrganizationCredentialsDeleteRequestProcessStrategy<TUnitOfWork, TEntity> : IRequestProcessStrategy
    where TUnitOfWork : IOrganizationCredentialsUnitOfWork<TEntity>
    where TEntity : class, IOrganizationCredentialsEntity
{
    private readonly TUnitOfWork _unitOfWork;

    /// <inheritdoc/>
    public AdapterRequestType Type => AdapterRequestType.OrganizationCredentialsDeleteRequest;

    /// <summary>
    /// Инициализирует новый экземпляр стратегии удаления учётных данных партнёра.
    /// </summary>
    /// <param name="unitOfWork">Unit of Work адаптера, предоставляющий доступ к репозиториям учётных данных.</param>
    public OrganizationCredentialsDeleteRequestProcessStrategy(TUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork
                      ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    /// <summary>
    /// Обрабатывает запрос на удаление учётных данных партнёра: находит запись по <c>ClientId</c>
    /// и удаляет её, сохраняя изменения.
    /// </summary>
    /// <remarks>
    /// Если запись по заданному <c>ClientId</c> не найдена, генерируется
    /// <see cref="OrganizationCredentialsException.NotFound"/>. При успехе возвращается
    /// <see cref="AdapterRequestContent"/> с типом <c>Success</c> без содержимого.
    /// </remarks>
    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        // The delete request carries ClientId directly, unlike create, which wraps it in a JSON
        // payload.
        OrganizationCredentialsDeleteRequestContent request = content.ToModel<OrganizationCredentialsDeleteRequestContent>();

        // Blank or whitespace-only identifiers are rejected before any database query, with the
        // same message the create strategy uses.
        if (string.IsNullOrWhiteSpace(request.ClientId))
        {
            throw new OrganizationCredentialsException("Не указан идентификатор клиента");
        }

        // Only the first matching entity is fetched; deletion targets that single record.
        TEntity? entity = await _unitOfWork
                                .OrganizationCredentialsRepository
                                .GetEntityAsync(
                                    predicate: e => e.ClientId == request.ClientId,
                                    cancellationToken: cancellationToken
                                );

        // A missing record is reported as NotFound rather than treated as a no-op, so deleting
        // twice fails the second time.
        if (entity is null)
        {
            throw OrganizationCredentialsException.NotFound(request.ClientId);
        }

        // The single entity is wrapped in an array because the repository removal shown here takes
        // a range.
        _unitOfWork.OrganizationCredentialsRepository.RemoveRange(new[] { entity });

        // The removal only takes effect once SaveAsync commits it.
        await _unitOfWork.SaveAsync(cancellationToken);

        return new AdapterRequestContent
        {
            Type = AdapterRequestType.Success
        };
    }
}
