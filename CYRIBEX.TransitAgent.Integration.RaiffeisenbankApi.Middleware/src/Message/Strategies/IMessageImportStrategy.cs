using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Services.Message.Strategies;

/// <summary>
/// Handles the request messages of one type: asks the bank and puts the answer in requestMessage.Response.
/// </summary>
public interface IMessageImportStrategy
{
    RaiffeisenMessageType MessageType { get; }

    Task<Adapter.Enums.MessageStatus> ExecuteAsync(RequestMessageEntity requestMessage, int userId,
        CancellationToken cancellationToken = default);
}
