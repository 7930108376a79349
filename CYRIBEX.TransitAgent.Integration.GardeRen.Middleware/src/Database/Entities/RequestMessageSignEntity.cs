/*
 * Maps one signature of a request message onto request_message_signs, with an identity key and a
 * required foreign key to its request. CreateModel sets the table name and the cascade link, so
 * the signatures of a request are deleted with it.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    /// <summary>
    /// A signature of the document, as the terminal sent it with the message.
    /// </summary>
    public class RequestMessageSignEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public int Number { get; set; }

        public string? CertificateSerialNumber { get; set; }

        /// <summary>
        /// Required makes the column NOT NULL, so a sign saved without a signature fails on insert.
        /// </summary>
        [Required]
        public string Signature { get; set; } = default!;

        public string? Group { get; set; }

        public long RequestMessageId { get; set; }
        public RequestMessageEntity RequestMessage { get; set; } = default!;

        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<RequestMessageSignEntity>(b =>
            {
                b.ToTable("request_message_signs");

                b.HasOne(s => s.RequestMessage)
                    .WithMany(r => r.Signs)
                    .HasForeignKey(s => s.RequestMessageId)
                    .OnDelete(DeleteBehavior.Cascade);
            });
        }
    }
}
