namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;

using Database.Repositories;
using Http;
using Model.Enums;

/// <summary>
/// Обработчик получения статуса на запрос операции корректировки документов СПД-отчета.
/// </summary>
public class SpdCorrectionStatusRequestProcessor : SpdStatusRequestProcessor
{
    /// <summary>
    /// Only the served message type differs from the base class, which performs the whole status
    /// request.
    /// </summary>
    public override BrasaTroMessageType Type => BrasaTroMessageType.BrasaTro_SpdCorrectionRequest;

    public SpdCorrectionStatusRequestProcessor(IApiClient client, IUnitOfWork unitOfWork) : base(client, unitOfWork)
    {
    }
}
