using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Services.Message.Strategies;

/// <summary>
/// Hands one request message of its message type to the bank.
/// </summary>
public interface IMessageImportStrategy
{
    RalmebexMessageType MessageType { get; }

    Task<MessageStatus> ExecuteAsync(RequestMessageEntity requestMessage, int userId,
        CancellationToken cancellationToken = default);
}
