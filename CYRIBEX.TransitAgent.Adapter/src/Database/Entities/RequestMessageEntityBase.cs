/*
 * Abstract base for stored request messages, generic over an adapter-specific message-type enum.
 * Id is generated by the database, and DocumentNumber, MessageType and Status are required. The
 * abstract NotMapped members let shared code reach the linked response, status history and request
 * events without knowing the concrete entity types.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Adapter.Database.Entities
{
    public abstract class RequestMessageEntityBase<TMessageType> where TMessageType : Enum
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        
        [Required]
        public string? DocumentNumber { get; set; }
        
        [Required]
        public TMessageType MessageType { get; set; }

        public byte[]? Content { get; set; }
        
        [Required]
        public MessageStatus Status { get; set; }

        [NotMapped]
        public abstract ResponseMessageEntityBase<TMessageType> GetResponse { get; }
        
        [NotMapped]
        public abstract RequestMessageStatusHistoryEventEntityBase<TMessageType>[] GetStatusHistory { get; }
        [NotMapped]
        public abstract RequestEventEntityBase<TMessageType>[] GetRequestEventHistory { get; }
    }
}
