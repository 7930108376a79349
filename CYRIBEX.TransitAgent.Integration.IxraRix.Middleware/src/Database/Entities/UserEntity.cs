using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;

/// <summary>
/// A bank user signed in through one organisation's credentials, with the tokens the bank issued to it.
/// </summary>
public sealed class UserEntity
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// <summary>
    /// The token's "sub", or "sub_clientId" when another client already holds "sub".
    /// </summary>
    [Required]
    public string Hash { get; set; } = default!;

    [Required]
    public string AccessToken { get; set; } = default!;

    [Required]
    public string RefreshToken { get; set; } = default!;

    [Required]
    public string OrganizationCredentialsClientId { get; set; } = default!;

    public IEnumerable<RequestMessageEntity> RequestMessages { get; set; } = default!;

    public IEnumerable<StatusRequestEntity> StatusRequests { get; set; } = default!;

    public static void CreateModel(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<UserEntity>(b =>
        {
            b.ToTable("users");
            b.HasIndex(u => u.Hash);
            b.HasOne<OrganizationCredentialsEntity>()
                .WithMany()
                .HasForeignKey(u => u.OrganizationCredentialsClientId)
                .HasPrincipalKey(o => o.ClientId)
                .OnDelete(DeleteBehavior.Cascade);
        });
    }
}
