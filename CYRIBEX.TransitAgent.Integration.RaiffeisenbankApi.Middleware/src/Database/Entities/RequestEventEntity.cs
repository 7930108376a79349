using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

/// <summary>
/// One HTTP call to the bank made for a request message.
/// </summary>
public class RequestEventEntity : RequestEventEntityBase<RaiffeisenMessageType>
{
    public RequestMessageEntity? RequestMessage { get; set; }

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<RequestEventEntity>(b => b.ToTable("request_events"));
    }
}
