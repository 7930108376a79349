/*
 * Maps reply entities for request messages to the response_messages table, with the message type
 * stored as text.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

/// <summary>
/// The reply to a request message that the gateway collects.
/// </summary>
public class ResponseMessageEntity : ResponseMessageEntityBase<RalmebexMessageType>
{
    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ResponseMessageEntity>(b =>
        {
            b.ToTable("response_messages");
            // The enum is saved by member name, not by number, so reordering RalmebexMessageType
            // members does not change stored rows.
            b.Property(e => e.MessageType).HasConversion<string>();
        });
    }
}
