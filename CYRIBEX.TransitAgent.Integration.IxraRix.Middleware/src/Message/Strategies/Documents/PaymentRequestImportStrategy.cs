using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies.Documents;

/// <summary>
/// Стратегия импорта Расчётных документов.
/// </summary>
public class PaymentRequestImportStrategy : BaseDocumentImportStrategy
{
    /// <inheritdoc />
    public override string Endpoint => "open-api/v1/payments/ruble/pack";
    /// <inheritdoc />
    public override RalmebexMessageType MessageType => RalmebexMessageType.PI001;

    /// <inheritdoc />
    public PaymentRequestImportStrategy(IApiClient client, IStatusService statusService) : base(client, statusService)
    {
    }
}
