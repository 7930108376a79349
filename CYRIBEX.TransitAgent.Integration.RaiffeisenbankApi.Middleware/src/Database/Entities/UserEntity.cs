using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;

/// <summary>
/// A bank user signed in through an organisation's client: the hash the terminal names the user by and the
/// user's current tokens.
/// </summary>
public class UserEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    [Required]
    public string Hash { get; set; } = default!;

    public string AccessToken { get; set; } = default!;

    public string RefreshToken { get; set; } = default!;

    public string IdToken { get; set; } = default!;

    public long OrganizationCredentialsId { get; set; }

    public OrganizationCredentialsEntity OrganizationCredentials { get; set; } = default!;

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<UserEntity>(b =>
        {
            b.ToTable("users");
            b.HasIndex(u => u.Hash).IsUnique();
            b.HasOne(u => u.OrganizationCredentials).WithMany().HasForeignKey(u => u.OrganizationCredentialsId)
                .OnDelete(DeleteBehavior.Cascade);
        });
    }
}
