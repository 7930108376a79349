using CYRIBEX.TransitAgent.Adapter.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Adapter.Database.Entities
{
    /// <summary>
    /// One status change of a stored request; the derived entity adds the navigation to its request.
    /// </summary>
    public abstract class RequestMessageStatusHistoryEventEntityBase<TMessageType> where TMessageType : Enum
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long RequestMessageId { get; set; }

        public DateTime DateTime { get; set; }

        [Required]
        public MessageStatus Status { get; set; }

        public string? Description { get; set; }
    }
}
