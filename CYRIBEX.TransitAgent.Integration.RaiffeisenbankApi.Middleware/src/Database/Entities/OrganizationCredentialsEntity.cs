/*
 * Row type for organization_credentials, configured by its own CreateModel.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

/// <summary>
/// An organisation's API client at the bank (client id and secret of the token endpoint).
/// </summary>
public class OrganizationCredentialsEntity : IOrganizationCredentialsEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    /// <summary>
    /// Lookup key for the credentials, made unique by the index below.
    /// </summary>
    public string? ClientId { get; set; }

    public string? ClientSecret { get; set; }

    public string? Description { get; set; }

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<OrganizationCredentialsEntity>(b =>
        {
            b.ToTable("organization_credentials");
            // Because of the unique index, a second row with the same ClientId fails when changes
            // are saved.
            b.HasIndex(o => o.ClientId).IsUnique();
        });
    }
}
