/*
 * Maps one status-polling record for a sent message to the status_requests table. The record holds
 * the message type, external and API ids, bank status, creation and next-request times, a counter
 * and its owning user. CreateModel configures the table, indexes, the cascade from users and
 * string storage of both enums.
 */
using Microsoft.EntityFrameworkCore;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    public class StatusRequestEntity
    {
        /// <summary>
        /// The key is a string, yet it is marked as generated by the database on insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public string Id { get; set; }

        [Required]
        public BrasaTroMessageType MessageType { get; set; }

        [Required]
        public string ExternalId { get; set; }

        public string? ApiId { get; set; }

        [Required]
        public BankStatus Status { get; set; }

        [Required]
        public DateTime CreateDateTime { get; set; }
        public DateTime? NextRequestDateTime { get; set; }
        public int Count { get; set; }

        [Required]
        public int UserId { get; set; }
        [Required]
        public UserEntity User { get; set; } = default!;

        /// <summary>
        /// This property is left out of the table, so its value exists only in memory and is lost
        /// when the entity is reloaded.
        /// </summary>
        [NotMapped]
        public string[] PaymentsInRegistry { get; set; }


        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<StatusRequestEntity>(b =>
            {
                b.ToTable("status_requests");

                // Id is already the key, and it is indexed here as well.
                b.HasIndex(r => r.Id);
                b.HasIndex(r => r.ExternalId);
                b.HasIndex(r => r.ApiId);

                // On insert, EF Core leaves out a property that still holds its CLR default and
                // lets the database default apply. An enum left at its zero value is therefore
                // stored as RECEIVED.
                b.Property(r => r.Status).HasDefaultValue(BankStatus.RECEIVED);

                // Deleting a user deletes all of that user's status requests.
                b.HasOne(r => r.User).
                    WithMany(u => u.StatusRequests).
                    HasForeignKey(r=> r.UserId).
                    OnDelete(DeleteBehavior.Cascade);

                // Both enums are stored as their names, for example BankStatus.RECEIVED as
                // RECEIVED. A blank column reads back as the enum's zero value, and an unknown
                // name makes Enum.Parse throw.
                b.Property(e => e.MessageType).HasConversion(
                    t => t.ToString(),
                    t => string.IsNullOrWhiteSpace(t) ? default : (BrasaTroMessageType)Enum.Parse(typeof(BrasaTroMessageType), t)
                );
                b.Property(e => e.Status).HasConversion(
                    t => t.ToString(),
                    t => string.IsNullOrWhiteSpace(t) ? default : (BankStatus)Enum.Parse(typeof(BankStatus), t)
                );
            });
        }
    }
}
