/*
 * Maps the answer to a request message onto the response_messages table.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

/// <summary>
/// The answer to a request message; it shares the request's Id.
/// </summary>
public class ResponseMessageEntity : ResponseMessageEntityBase<RaiffeisenMessageType>
{
    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ResponseMessageEntity>(b =>
        {
            b.ToTable("response_messages");
            // Id is never generated here, so it must be set to the request message's Id before
            // saving, matching the response-to-request foreign key on Id.
            b.Property(e => e.Id).ValueGeneratedNever();
            // Stored by member name, so renaming an enum member leaves existing rows unreadable.
            b.Property(e => e.MessageType).HasConversion<string>();
        });
    }
}
