using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies.Documents;

/// <summary>
/// Стратегия импорта Заявок на отзыв документов
/// </summary>
public class RevokeRequestImportStrategy : BaseDocumentImportStrategy
{
    /// <inheritdoc />
    public override string Endpoint => "open-api/v1/payments/ruble/revocation/pack";
    /// <inheritdoc />
    public override RalmebexMessageType MessageType => RalmebexMessageType.PI015;

    /// <inheritdoc />
    public RevokeRequestImportStrategy(IApiClient client, IStatusService statusService) : base(client, statusService)
    {
    }
}
