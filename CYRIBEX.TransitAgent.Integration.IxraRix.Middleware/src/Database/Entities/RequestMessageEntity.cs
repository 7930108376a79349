/*
 * Entity for one request message. It links to an optional user and response, owns its status
 * history and request events, and exposes these to the base class through typed getters.
 * CreateModel maps it to request_messages with text-stored enums and indexes on document number
 * and status. Removing a user or a response clears the link, while removing the message also
 * removes its history and events.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

/// <summary>
/// A request the gateway delivered (or one the adapter logs itself, such as a sign-in), with its reply and history.
/// </summary>
public class RequestMessageEntity : RequestMessageEntityBase<RalmebexMessageType>
{
    public int? UserId { get; set; }

    public UserEntity? User { get; set; }

    public long? ResponseId { get; set; }

    public ResponseMessageEntity? Response { get; set; }

    public ICollection<RequestMessageStatusHistoryEventEntity> StatusHistory { get; set; } =
        new List<RequestMessageStatusHistoryEventEntity>();

    public ICollection<RequestEventEntity> RequestEvents { get; set; } = new List<RequestEventEntity>();

    /// <summary>
    /// Reads the Response navigation, so it reflects the reply only when that navigation has been
    /// loaded.
    /// </summary>
    [NotMapped]
    public override ResponseMessageEntityBase<RalmebexMessageType> GetResponse => Response!;

    /// <summary>
    /// Copies the collection into a new array typed as the base entity on every read; changes to
    /// the array do not reach the collection.
    /// </summary>
    [NotMapped]
    public override RequestMessageStatusHistoryEventEntityBase<RalmebexMessageType>[] GetStatusHistory =>
        StatusHistory.ToArray<RequestMessageStatusHistoryEventEntityBase<RalmebexMessageType>>();

    [NotMapped]
    public override RequestEventEntityBase<RalmebexMessageType>[] GetRequestEventHistory =>
        RequestEvents.ToArray<RequestEventEntityBase<RalmebexMessageType>>();

    /// <summary>
    /// A new entry of the given type with a fresh document number, created on the adapter.
    /// </summary>
    public static RequestMessageEntity CreateDefault(RalmebexMessageType messageType) => new()
    {
        DocumentNumber = Guid.NewGuid().ToString(),
        MessageType = messageType,
        Status = Adapter.Enums.MessageStatus.CreatedOnAdapter
    };

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<RequestMessageEntity>(b =>
        {
            b.ToTable("request_messages");
            // Not unique: several rows may share a document number, and the index only speeds up
            // lookups.
            b.HasIndex(r => r.DocumentNumber);
            // Serves filtering by status, such as the queue-size count in UnitOfWork, which
            // compares against the stored text.
            b.HasIndex(r => r.Status);
            b.Property(e => e.MessageType).HasConversion<string>();
            b.Property(e => e.Status).HasConversion<string>();
            // The user link is optional; SetNull keeps the message when its user is deleted.
            b.HasOne(r => r.User).WithMany(u => u.RequestMessages).HasForeignKey(r => r.UserId)
                .OnDelete(DeleteBehavior.SetNull);
            b.HasOne(r => r.Response).WithMany().HasForeignKey(r => r.ResponseId).OnDelete(DeleteBehavior.SetNull);
            b.HasMany(r => r.StatusHistory).WithOne().HasForeignKey(h => h.RequestMessageId)
                .OnDelete(DeleteBehavior.Cascade);
            b.HasMany(r => r.RequestEvents).WithOne(e => e.RequestMessage).HasForeignKey(e => e.RequestMessageId)
                .OnDelete(DeleteBehavior.Cascade);
        });
    }
}
