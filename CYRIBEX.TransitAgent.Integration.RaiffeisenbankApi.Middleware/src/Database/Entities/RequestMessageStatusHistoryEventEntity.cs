/*
 * History row type mapped to request_message_status_history, each row tied to one
 * RequestMessageEntity.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

public class RequestMessageStatusHistoryEventEntity : RequestMessageStatusHistoryEventEntityBase<RaiffeisenMessageType>
{
    /// <summary>
    /// Back-reference configured in RequestMessageEntity.CreateModel; default! only quiets the
    /// nullable warning.
    /// </summary>
    public RequestMessageEntity RequestMessage { get; set; } = default!;

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<RequestMessageStatusHistoryEventEntity>(b => b.ToTable("request_message_status_history"));
    }
}
