using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

/// <summary>
/// A pending status query for a pack the bank accepted: its bank id (ApiId) and the request message it belongs to.
/// </summary>
public class StatusRequestEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    [Required]
    public RalmebexMessageType MessageType { get; set; }

    /// <summary>
    /// The document number of the request message.
    /// </summary>
    [Required]
    public string ExternalId { get; set; } = default!;

    public string? ApiId { get; set; }

    [Required]
    public BankStatus Status { get; set; }

    [Required]
    public DateTime CreateDateTime { get; set; }

    public DateTime? NextRequestDateTime { get; set; }

    public int Count { get; set; }

    public long RequestMessageId { get; set; }

    [Required]
    public int UserId { get; set; }

    public UserEntity User { get; set; } = default!;

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<StatusRequestEntity>(b =>
        {
            b.ToTable("status_requests");
            b.HasIndex(r => r.ExternalId);
            b.HasIndex(r => r.ApiId);
            b.HasOne(r => r.User).WithMany(u => u.StatusRequests).HasForeignKey(r => r.UserId)
                .OnDelete(DeleteBehavior.Cascade);
            b.Property(e => e.MessageType).HasConversion<string>();
            b.Property(e => e.Status).HasConversion<string>();
        });
    }
}
