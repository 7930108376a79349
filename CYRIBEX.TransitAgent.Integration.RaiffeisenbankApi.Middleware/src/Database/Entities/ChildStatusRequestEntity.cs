/*
 * Row type for child_status_requests, linked to its parent only through the StatusRequestId value,
 * with no navigation.
 */
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

/// <summary>
/// The bank status of one payment (PmtInfId in ExternalId) of a status request.
/// </summary>
public class ChildStatusRequestEntity
{
    /// <summary>
    /// Identity column, so the database assigns Id on insert.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public long StatusRequestId { get; set; }

    public string? ExternalId { get; set; }

    public BankStatus Status { get; set; }

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ChildStatusRequestEntity>(b =>
        {
            b.ToTable("child_status_requests");
            // Status is stored by enum member name, so renaming a BankStatus member breaks reading
            // existing rows.
            b.Property(e => e.Status).HasConversion<string>();
        });
    }
}
