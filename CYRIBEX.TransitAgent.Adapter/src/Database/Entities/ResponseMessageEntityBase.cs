/*
 * Abstract base for stored response messages, keyed by Id, with a required message type and
 * required content bytes.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRIBEX.TransitAgent.Adapter.Database.Entities
{
    public abstract class ResponseMessageEntityBase<TMessageType> where TMessageType : Enum
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public TMessageType MessageType { get; set; }

        [Required]
        public byte[] Content { get; set; }
    }
}
