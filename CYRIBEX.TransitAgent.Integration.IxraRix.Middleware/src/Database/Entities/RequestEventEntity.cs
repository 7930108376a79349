using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

/// <summary>
/// One HTTP call to the bank made for a request message.
/// </summary>
public class RequestEventEntity : RequestEventEntityBase<RalmebexMessageType>
{
    public RequestMessageEntity? RequestMessage { get; set; }

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<RequestEventEntity>(b =>
        {
            b.ToTable("request_events");
            b.Property(e => e.Type).HasConversion<string>();
        });
    }
}
