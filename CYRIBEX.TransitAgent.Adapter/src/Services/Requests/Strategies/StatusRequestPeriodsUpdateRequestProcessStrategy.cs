/*
 * Saves new status-request periods JSON under the STATUS_REQUEST_PERIODS config key, creating the
 * row when it is missing and updating it otherwise. The in-memory config is refreshed with the
 * same value, so later readers of IConfigBase see it without reading the database again.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Constants;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;

public class StatusRequestPeriodsUpdateRequestProcessStrategy<TUnitOfWork>(
    TUnitOfWork unitOfWork,
    IConfigBase config) : IRequestProcessStrategy
    where TUnitOfWork : IConfigUnitOfWork
{
    private readonly TUnitOfWork _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
    private readonly IConfigBase _config = config ?? throw new ArgumentNullException(nameof(config));

    public AdapterRequestType Type => AdapterRequestType.StatusRequestPeriodsUpdateRequest;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        var request = content.ToModel<StatusRequestPeriodsUpdateRequestContent>();
        // A null PeriodsJson is stored as "[]", matching what the get strategy returns for an
        // empty setting. The text itself is stored without parsing.
        var value = request.PeriodsJson ?? "[]";

        var prop = await _unitOfWork.ConfigRepository.GetEntityAsync(e => e.Key == ConfigConstants.STATUS_REQUEST_PERIODS, null, cancellationToken);
        // This is an upsert: the first save for this key adds the row, and later saves change its
        // Value.
        if (prop is null)
        {
            await _unitOfWork.ConfigRepository.AddAsync(new ConfigPropertyEntity
            {
                Key = ConfigConstants.STATUS_REQUEST_PERIODS,
                Value = value
            }, cancellationToken);
        }
        else
        {
            prop.Value = value;
            _unitOfWork.ConfigRepository.Update(prop);
        }

        // The in-memory config changes only after the save completes, so if SaveAsync throws,
        // IConfigBase keeps its previous value.
        await _unitOfWork.SaveAsync(cancellationToken);
        _config[ConfigConstants.STATUS_REQUEST_PERIODS] = value;

        return new AdapterRequestContent { Type = AdapterRequestType.Success };
    }
}
