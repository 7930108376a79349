/*
 * Maps a request message to request_messages, linking it to its user, an optional response, and
 * its status history, events and signatures, and exposes these to the shared base class through
 * the Get overrides.
 */
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities
{
    public class RequestMessageEntity : RequestMessageEntityBase<BrasaTroMessageType>
    {
        public int UserId { get; set; }
        public UserEntity User { get; set; } = default!;

        public ResponseMessageEntity? Response { get; set; }

        /// <summary>
        /// These lists start empty and stay empty until EF loads the related rows, for example
        /// through Include.
        /// </summary>
        public List<RequestMessageStatusHistoryEventEntity> StatusHistory { get; set; } = new();

        public List<RequestEventEntity> RequestEvents { get; set; } = new();

        public List<RequestMessageSignEntity> Signs { get; set; } = new();

        [NotMapped]
        public override ResponseMessageEntityBase<BrasaTroMessageType> GetResponse => Response;

        /// <summary>
        /// Each call copies the list into a new array, so the base class gets a snapshot that later
        /// additions do not change.
        /// </summary>
        [NotMapped]
        public override RequestMessageStatusHistoryEventEntityBase<BrasaTroMessageType>[] GetStatusHistory => StatusHistory.ToArray();

        [NotMapped]
        public override RequestEventEntityBase<BrasaTroMessageType>[] GetRequestEventHistory => RequestEvents.ToArray();

        /// <summary>
        /// CreateDefault(type, 7, "A-1") gives UserId 7, DocumentNumber "A-1", a zero-length
        /// Content and the status ReceivedOnAdapter.
        /// </summary>
        public static RequestMessageEntity CreateDefault(BrasaTroMessageType messageType, int userId, string documentNumber)
            => new()
            {
                MessageType = messageType,
                UserId = userId,
                DocumentNumber = documentNumber,
                Content = Array.Empty<byte>(),
                Status = MessageStatus.ReceivedOnAdapter
            };

        public static void CreateModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<RequestMessageEntity>(b =>
            {
                b.ToTable("request_messages");

                // Both indexes are non-unique, so several messages may share a document number.
                b.HasIndex(r => r.DocumentNumber);
                b.HasIndex(r => r.Status);

                // Deleting a user deletes all of that user's request messages.
                b.HasOne(r => r.User)
                    .WithMany(u => u.RequestMessages)
                    .HasForeignKey(r => r.UserId)
                    .OnDelete(DeleteBehavior.Cascade);

                // The response's Id is also its foreign key, so a response always has its
                // request's Id, and deleting the request deletes the response.
                b.HasOne(r => r.Response)
                    .WithOne(r => r.RequestMessage)
                    .HasForeignKey<ResponseMessageEntity>(r => r.Id)
                    .OnDelete(DeleteBehavior.Cascade);
            });
        }
    }
}
