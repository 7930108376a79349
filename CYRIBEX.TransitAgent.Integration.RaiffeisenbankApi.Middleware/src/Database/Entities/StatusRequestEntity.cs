using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

/// <summary>
/// The bank status of a payment message (ExternalId is its MsgId), with one child per payment (PmtInfId).
/// Count is the number of status requests made so far.
/// </summary>
public class StatusRequestEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public int UserId { get; set; }

    public RaiffeisenMessageType MessageType { get; set; }

    [Required]
    public string ExternalId { get; set; } = default!;

    public DateTime CreateDateTime { get; set; }

    public DateTime NextRequestDateTime { get; set; }

    public int Count { get; set; }

    public BankStatus Status { get; set; }

    public ICollection<ChildStatusRequestEntity>? ChildStatusRequests { get; set; }

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<StatusRequestEntity>(b =>
        {
            b.ToTable("status_requests");
            b.HasIndex(r => r.ExternalId);
            b.HasOne<UserEntity>().WithMany().HasForeignKey(r => r.UserId).OnDelete(DeleteBehavior.Cascade);
            b.HasMany(r => r.ChildStatusRequests).WithOne().HasForeignKey(c => c.StatusRequestId).OnDelete(DeleteBehavior.Cascade);
            // Enums are stored by member name.
            b.Property(e => e.MessageType).HasConversion<string>();
            b.Property(e => e.Status).HasConversion<string>();
        });
    }
}
