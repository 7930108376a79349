/*
 * Pairs a message type with an import step that processes a request message for a user. It returns
 * the adapter's MessageStatus rather than a BankStatus.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies;

public interface IMessageImportStrategy
{
    BrasaTroMessageType MessageType { get; }

    Task<MessageStatus> ExecuteAsync(
        RequestMessageEntity requestMessage,
        int userId,
        CancellationToken cancellationToken = default);
}
