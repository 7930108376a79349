/*
 * Maps a status-history event of a request message onto request_message_status_history; its
 * columns come from the generic base, typed with BrasaTroMessageType, and this class adds only the
 * navigation to its request.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    public class RequestMessageStatusHistoryEventEntity : RequestMessageStatusHistoryEventEntityBase<BrasaTroMessageType>
    {
        public RequestMessageEntity RequestMessage { get; set; } = default!;

        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<RequestMessageStatusHistoryEventEntity>(b =>
            {
                b.ToTable("request_message_status_history");

                // Deleting a request message deletes its history rows with it.
                b.HasOne(e => e.RequestMessage)
                    .WithMany(r => r.StatusHistory)
                    .HasForeignKey(e => e.RequestMessageId)
                    .OnDelete(DeleteBehavior.Cascade);
            });
        }
    }
}
