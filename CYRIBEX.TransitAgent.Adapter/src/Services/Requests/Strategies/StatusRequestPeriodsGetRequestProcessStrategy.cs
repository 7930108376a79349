/*
 * Returns the stored status-request periods JSON from the config table. It reads the row under the
 * STATUS_REQUEST_PERIODS key, ignores the request content, and wraps the value in a serialized
 * response blob.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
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

public class StatusRequestPeriodsGetRequestProcessStrategy<TUnitOfWork>(TUnitOfWork unitOfWork) : IRequestProcessStrategy
    where TUnitOfWork : IConfigUnitOfWork
{
    private readonly TUnitOfWork _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));

    public AdapterRequestType Type => AdapterRequestType.StatusRequestPeriodsGetRequest;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        // The row may be missing; the null-conditional below handles that case.
        var prop = await _unitOfWork.ConfigRepository.GetEntityAsync(e => e.Key == ConfigConstants.STATUS_REQUEST_PERIODS, null, cancellationToken);

        return new AdapterRequestContent
        {
            Type = AdapterRequestType.StatusRequestPeriodsGetResponse,
            Content = new StatusRequestPeriodsResponseContent
            {
                PeriodsJson = string.IsNullOrWhiteSpace(prop?.Value) ? "[]" : prop.Value
            }.ToBlob()
        };
    }
}
