/*
 * Maps status history rows to their own table, with Status stored as text; the link to the request
 * message and its cascade delete are configured from RequestMessageEntity.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

/// <summary>
/// One status a request message went through.
/// </summary>
public class RequestMessageStatusHistoryEventEntity : RequestMessageStatusHistoryEventEntityBase<RalmebexMessageType>
{
    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<RequestMessageStatusHistoryEventEntity>(b =>
        {
            b.ToTable("request_message_status_history");
            b.Property(e => e.Status).HasConversion<string>();
        });
    }
}
