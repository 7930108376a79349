using System.Linq.Expressions;
using Newtonsoft.Json.Linq;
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
/// Стратегия обработки запросов «Получить идентификационные данные ОД».
/// Generic-класс: работает с любой реализацией <see cref="IOrganizationCredentialsEntity"/> через
/// <c>TUnitOfWork : IOrganizationCredentialsUnitOfWork&lt;TEntity&gt;</c>. Конкретные классы-наследники
/// задают преобразование сущности в элемент ответа.
/// </summary>
/// <typeparam name="TUnitOfWork">Тип Unit of Work.</typeparam>
/// <typeparam name="TEntity">Тип сущности учётных данных.</typeparam>
public abstract class OrganizationCredentialsGetRequestProcessStrategyBase<TUnitOfWork, TEntity> : IRequestProcessStrategy
    where TUnitOfWork : IOrganizationCredentialsUnitOfWork<TEntity>
    where TEntity : class, IOrganizationCredentialsEntity
{
    /// <summary>
    /// Unit of Work адаптера, предоставляющий доступ к репозиториям учётных данных.
    /// </summary>
    protected TUnitOfWork UnitOfWork
    {
        // Set once in the constructor and exposed to subclasses so they can reach other
        // repositories while mapping.
        get;
    }

    /// <inheritdoc/>
    public AdapterRequestType Type => AdapterRequestType.OrganizationCredentialsGetRequest;

    /// <summary>
    /// Включаемые навигационные свойства для Eager Loading при загрузке сущности.
    /// Переопределяется в конкретных подклассах, если требуется загрузить связанные данные.
    /// </summary>
    protected virtual string[]? IncludeProperties => null;

    /// <summary>
    /// Инициализирует новый экземпляр стратегии получения учётных данных партнёра.
    /// </summary>
    /// <param name="unitOfWork">Unit of Work адаптера, предоставляющий доступ к репозиториям учётных данных.</param>
    protected OrganizationCredentialsGetRequestProcessStrategyBase(TUnitOfWork unitOfWork)
    {
        UnitOfWork = unitOfWork
                     ?? throw new ArgumentNullException(nameof(unitOfWork));
    }

    /// <summary>
    /// Преобразует сущность в JSON-элемент ответа.
    /// </summary>
    /// <param name="entity">Загруженная по ClientId сущность.</param>
    /// <returns>JSON-объект с полями учётных данных партнёра.</returns>
    protected abstract JObject MapToResponseItem(TEntity entity);

    /// <summary>
    /// Обрабатывает запрос на получение учётных данных ОД: находит запись в БД по ClientId
    /// и возвращает её содержимое.
    /// </summary>
    /// <remarks>
    /// Если запись с указанным ClientId не найдена, генерируется <see cref="OrganizationCredentialsException.NotFound"/>.
    /// </remarks>
    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        // Unlike create and delete, ClientId is not checked for blank here; a null or blank value
        // simply finds no row and ends in NotFound.
        OrganizationCredentialsGetRequestContent request = content.ToModel<OrganizationCredentialsGetRequestContent>();

        // IncludeProperties is passed with the null-forgiving operator, so the default null
        // reaches the repository, which must accept it as meaning no includes.
        TEntity? entity = await UnitOfWork
                                .OrganizationCredentialsRepository
                                .GetEntityAsync(
                                    predicate: e => e.ClientId == request.ClientId,
                                    includeProperties: IncludeProperties!,
                                    cancellationToken: cancellationToken
                                );

        // An absent record becomes a NotFound exception instead of an empty response, so callers
        // never receive a Get response without an item.
        if (entity is null)
        {
            throw OrganizationCredentialsException.NotFound(request.ClientId);
        }

        // The response type differs from the request type: a Get request is answered with
        // OrganizationCredentialsGetResponse, whose content is the serialized single item.
        return new AdapterRequestContent
        {
            Type = AdapterRequestType.OrganizationCredentialsGetResponse,
            Content = new OrganizationCredentialsGetResponseContent
            {
                Item = MapToResponseItem(entity)
            }.ToBlob()
        };
    }
}
