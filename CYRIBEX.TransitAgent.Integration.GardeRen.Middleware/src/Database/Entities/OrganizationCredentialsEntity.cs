/*
 * Stores an organisation's bank credentials in the organization_credentials table, with a
 * database-generated id and ClientId kept unique.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    /// <summary>
    /// An organisation's credentials at the bank, with its mutual-TLS client certificate (PFX).
    /// </summary>
    public class OrganizationCredentialsEntity : IOrganizationCredentialsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string? ClientId { get; set; }

        public string? ClientSecret { get; set; }

        public string? Description { get; set; }

        public byte[]? Certificate { get; set; }

        public string? CertificatePassword { get; set; }

        /// <summary>
        /// New rows default to RSA unless another certificate type is set.
        /// </summary>
        public BrasaTroCertificateType CertificateType { get; set; } = BrasaTroCertificateType.RSA;

        public IEnumerable<UserEntity> Users { get; set; } = default!;

        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<OrganizationCredentialsEntity>(b =>
            {
                b.ToTable("organization_credentials");
                // The unique index rejects a second row with the same ClientId. Rows whose
                // ClientId is null do not clash, because PostgreSQL does not treat nulls as equal
                // in unique indexes.
                b.HasIndex(o => o.ClientId).IsUnique();
            });
        }
    }
}
