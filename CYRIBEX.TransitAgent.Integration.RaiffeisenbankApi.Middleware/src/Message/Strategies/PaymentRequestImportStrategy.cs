using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Status.Processors.RegularPayment;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Strategies;

/// <summary>
/// A ruble payment message (pain.001): its status request is recorded, for the MessageStatusRequest to ask the
/// bank with, unless its user already has one for that document number (made by an earlier status request or the
/// same message sent before); nothing is handed back to the terminal. Payment submission is not in this repository.
/// </summary>
public class PaymentRequestImportStrategy(IUnitOfWork unitOfWork, IRegularPaymentDocumentStatusProcessor processor)
    : IMessageImportStrategy
{
    public virtual RaiffeisenMessageType MessageType => RaiffeisenMessageType.PaymentRequest;

    public async Task<Adapter.Enums.MessageStatus> ExecuteAsync(RequestMessageEntity requestMessage, int userId,
        CancellationToken cancellationToken = default)
    {
        if (await unitOfWork.StatusRequestRepository.GetEntityAsync(
                s => s.UserId == userId && s.ExternalId == requestMessage.DocumentNumber, cancellationToken: cancellationToken) == null)
        {
            await processor.CreateStatusRequestAsync(userId, requestMessage, cancellationToken: cancellationToken);
        }

        return Adapter.Enums.MessageStatus.ProcessedOnAdapter;
    }
}

/// <summary>
/// A currency payment message (pain.001): handled as the ruble one.
/// </summary>
public class CurrencyPaymentRequestImportStrategy(IUnitOfWork unitOfWork, IRegularPaymentDocumentStatusProcessor processor)
    : PaymentRequestImportStrategy(unitOfWork, processor)
{
    public override RaiffeisenMessageType MessageType => RaiffeisenMessageType.CurrencyPaymentRequest;
}
