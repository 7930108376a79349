/*
 * Row type for request_messages, with the navigations that tie a message to its user, reply,
 * history and bank calls; the overrides expose these through the base types.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

/// <summary>
/// A message the gateway delivered (or a sign-in the adapter made), the user it is made for, the answer the
/// strategies put in Response, its status history and the calls to the bank made for it.
/// </summary>
public class RequestMessageEntity : RequestMessageEntityBase<RaiffeisenMessageType>
{
    public int? UserId { get; set; }

    public UserEntity? User { get; set; }

    /// <summary>
    /// Set in local time when the object is created; EF Core overwrites it with the stored value
    /// when loading.
    /// </summary>
    public DateTime CreateDateTime { get; set; } = DateTime.Now;

    public ResponseMessageEntity? Response { get; set; }

    public List<RequestMessageStatusHistoryEventEntity> StatusHistory { get; set; } = new();

    public List<RequestEventEntity> RequestEvents { get; set; } = new();

    /// <summary>
    /// Returns Response as it is, so it is null when no reply was set or the reply was not loaded.
    /// </summary>
    [NotMapped]
    public override ResponseMessageEntityBase<RaiffeisenMessageType> GetResponse => Response!;

    /// <summary>
    /// Copies into a new array, so adding to the result does not change the entity.
    /// </summary>
    [NotMapped]
    public override RequestMessageStatusHistoryEventEntityBase<RaiffeisenMessageType>[] GetStatusHistory => StatusHistory.ToArray();

    [NotMapped]
    public override RequestEventEntityBase<RaiffeisenMessageType>[] GetRequestEventHistory => RequestEvents.ToArray();

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<RequestMessageEntity>(b =>
        {
            b.ToTable("request_messages");
            b.HasIndex(r => r.DocumentNumber);
            b.HasIndex(r => r.Status);
            b.Property(e => e.MessageType).HasConversion<string>();
            // Deleting a user keeps its messages, with UserId set to null.
            b.HasOne(r => r.User).WithMany().HasForeignKey(r => r.UserId).OnDelete(DeleteBehavior.SetNull);
            // The reply's key is also the request's id, so each request has at most one reply, and
            // deleting the request deletes it.
            b.HasOne(r => r.Response).WithOne().HasForeignKey<ResponseMessageEntity>(r => r.Id).OnDelete(DeleteBehavior.Cascade);
            b.HasMany(r => r.StatusHistory).WithOne(h => h.RequestMessage).HasForeignKey(h => h.RequestMessageId).OnDelete(DeleteBehavior.Cascade);
            b.HasMany(r => r.RequestEvents).WithOne(e => e.RequestMessage).HasForeignKey(e => e.RequestMessageId).OnDelete(DeleteBehavior.Cascade);
        });
    }
}
