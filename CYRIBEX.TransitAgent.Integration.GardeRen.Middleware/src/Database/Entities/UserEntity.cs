/*
 * Maps a user, identified by a hash and holding an access token, to the users table. Each user
 * belongs to one organization credentials record and owns status requests and request messages.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    public sealed class UserEntity
    {

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Required]
        public string Hash { get; set; }
        [Required]
        public string AccessToken { get; set; }
        public IEnumerable<StatusRequestEntity> StatusRequests { get; set; } = default!;

        public IEnumerable<RequestMessageEntity> RequestMessages { get; set; } = default!;
        /// <summary>
        /// The attribute and the fluent HasForeignKey below both tie this column to the
        /// OrganizationCredentials navigation.
        /// </summary>
        [ForeignKey("OrganizationCredentials")]
        public long OrganizationCredentialsId { get; set; }
        public OrganizationCredentialsEntity OrganizationCredentials { get; set; }


        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UserEntity>(b =>
            {
                b.ToTable("users");

                // This index matches the hash-based lookup and removal declared in
                // IUserRepository.
                b.HasIndex(d => d.Hash);

                // Deleting a credentials record removes its users, and through
                // StatusRequestEntity's cascade, their status requests too.
                b.HasOne(u => u.OrganizationCredentials)
                    .WithMany(o => o.Users)
                    .HasForeignKey(u => u.OrganizationCredentialsId)
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();
            });
        }
    }
}
