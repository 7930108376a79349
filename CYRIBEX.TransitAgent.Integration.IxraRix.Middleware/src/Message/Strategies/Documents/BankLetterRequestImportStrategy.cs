using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies.Documents;

/// <summary>
/// Стратегия импорта Запроса подтверждения расчётов.
/// </summary>
public class BankLetterRequestImportStrategy : BaseDocumentImportStrategy
{
    /// <inheritdoc />
    public override string Endpoint => "open-api/v1/letters/pack";
    /// <inheritdoc />
    public override RalmebexMessageType MessageType => RalmebexMessageType.BE031;

    /// <inheritdoc />
    public BankLetterRequestImportStrategy(IApiClient client, IStatusService statusService) : base(client, statusService)
    {
    }
}
