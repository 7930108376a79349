/*
 * Maps the reply to a request message onto response_messages, reusing the base class's columns and
 * linking back to its request.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    /// <summary>
    /// The reply to a request message; it shares the request's Id.
    /// </summary>
    public class ResponseMessageEntity : ResponseMessageEntityBase<BrasaTroMessageType>
    {
        public RequestMessageEntity RequestMessage { get; set; } = default!;

        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ResponseMessageEntity>(b =>
            {
                b.ToTable("response_messages");
                // The key is never generated, so Id must be set to the request's Id before the
                // reply is added.
                b.Property(r => r.Id).ValueGeneratedNever();
            });
        }
    }
}
