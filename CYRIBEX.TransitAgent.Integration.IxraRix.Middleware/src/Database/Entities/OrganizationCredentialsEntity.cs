/*
 * Maps one organisation's client credentials and sign-in settings to organization_credentials.
 * ClientId is required and unique, and users reference it rather than Id.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

/// <summary>
/// An organisation's API credentials at the bank, and where its sign-in is signed.
/// </summary>
public class OrganizationCredentialsEntity : IOrganizationCredentialsEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    [Required]
    public string? ClientId { get; set; }

    public string? ClientSecret { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Empty by default, so the non-null column always gets a value.
    /// </summary>
    public string HeadClientId { get; set; } = "";

    public string CertificateSerialNumber { get; set; } = "";

    public AuthMode AuthMode { get; set; }

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<OrganizationCredentialsEntity>(b =>
        {
            b.ToTable("organization_credentials");
            b.HasIndex(o => o.ClientId).IsUnique();
            // Stored as the member's name, so renaming an AuthMode member breaks rows saved under
            // the old name.
            b.Property(e => e.AuthMode).HasConversion<string>();
        });
    }
}
