using CYRIBEX.TransitAgent.Adapter.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CYRIBEX.TransitAgent.Adapter.Database.Entities
{
    /// <summary>
    /// One HTTP exchange with the bank made for a stored request; the derived entity adds the navigation to its
    /// request.
    /// </summary>
    public abstract class RequestEventEntityBase<TMessageType> where TMessageType : Enum
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public DateTime Date { get; set; }

        public RequestType Type { get; set; }

        public string? Endpoint { get; set; }

        public string? Request { get; set; }

        public string? Response { get; set; }

        public string? Error { get; set; }

        public string? AccessToken { get; set; }

        public long? RequestMessageId { get; set; }
    }
}
