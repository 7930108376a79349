/*
 * Records one exchange tied to a request message, in the request_events table.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    /// <summary>
    /// One exchange with the bank API made while processing a request message.
    /// </summary>
    public class RequestEventEntity : RequestEventEntityBase<BrasaTroMessageType>
    {
        public string? XRequestId { get; set; }

        /// <summary>
        /// Navigation to the parent message; the matching collection is
        /// RequestMessageEntity.RequestEvents.
        /// </summary>
        public RequestMessageEntity? RequestMessage { get; set; }

        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<RequestEventEntity>(b =>
            {
                b.ToTable("request_events");

                // Many events belong to one request message through the inherited
                // RequestMessageId, and deleting the message deletes its events with it.
                b.HasOne(e => e.RequestMessage)
                    .WithMany(r => r.RequestEvents)
                    .HasForeignKey(e => e.RequestMessageId)
                    .OnDelete(DeleteBehavior.Cascade);
            });
        }
    }
}
