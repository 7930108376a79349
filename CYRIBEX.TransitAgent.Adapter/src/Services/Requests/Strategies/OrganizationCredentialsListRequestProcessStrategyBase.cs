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
/// Стратегия общей обработки запросов «Получить список идентификационных данных ОД».
/// Возвращает список всех записей OrganizationCredentials, упорядоченных по ClientId.
/// </summary>
/// <typeparam name="TUnitOfWork">Тип Unit of Work.</typeparam>
/// <typeparam name="TEntity">Тип сущности учётных данных.</typeparam>
/// <remarks>
/// Метод <see cref="MapToItem"/> вызывается для каждой сущности через Select + ToArray.
/// </remarks>
public abstract class OrganizationCredentialsListRequestProcessStrategyBase<TUnitOfWork, TEntity> : IRequestProcessStrategy
    where TUnitOfWork : IOrganizationCredentialsUnitOfWork<TEntity>
    where TEntity : class, IOrganizationCredentialsEntity
{
    /// <summary>
    /// Unit of Work адаптера, предоставляющий доступ к репозиториям учётных данных.
    /// </summary>
    protected TUnitOfWork UnitOfWork
    {
        get;
    }

    /// <inheritdoc/>
    public AdapterRequestType Type => AdapterRequestType.OrganizationCredentialsListRequest;

    /// <summary>
    /// Инициализирует новый экземпляр стратегии получения списка учётных данных.
    /// </summary>
    /// <param name="unitOfWork">Unit of Work адаптера, предоставляющий доступ к репозиториям учётных данных.</param>
    protected OrganizationCredentialsListRequestProcessStrategyBase(TUnitOfWork unitOfWork)
    {
        UnitOfWork = unitOfWork
                        ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    /// <summary>
    /// Преобразует сущность в элемент ответа списка.
    /// </summary>
    /// <param name="entity">Загруженная из БД сущность.</param>
    /// <returns>Элемент для передачи в ответе.</returns>
    protected abstract OrganizationCredentialsResponseContent.OrganizationCredentialsItem MapToItem(TEntity entity);

    /// <summary>
    /// Обрабатывает запрос списка учётных данных: загружает все записи, сортирует по ClientId.
    /// </summary>
    /// <remarks>
    /// Фильтр и <c>includeProperties</c> не передаются.
    /// </remarks>
    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        // A null predicate loads every record with no paging, so the response size grows with the
        // table.
        IEnumerable<TEntity> entities = await UnitOfWork
                                              .OrganizationCredentialsRepository
                                              .GetEntitiesAsync(
                                                  predicate: null,
                                                  orderBy: query => query.OrderBy(entity => entity.ClientId),
                                                  cancellationToken: cancellationToken
                                              );

        // An empty table yields a List response with an empty Items array, not an error.
        return new AdapterRequestContent
        {
            Type = AdapterRequestType.OrganizationCredentialsListResponse,
            Content = new OrganizationCredentialsResponseContent
            {
                Items = entities
                       .Select(MapToItem)
                       .ToArray()
            }.ToBlob()
        };
    }
}
