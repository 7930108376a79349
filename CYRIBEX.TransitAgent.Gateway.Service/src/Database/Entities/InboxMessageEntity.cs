/*
 * Holds one message from an adapter until it is handed to the terminal; Id is generated by the
 * database, and ExternalId and Content start empty rather than null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CYRIBEX.TransitAgent.Gateway.Model;

namespace CYRIBEX.TransitAgent.Gateway.Database.Entities;

/// <summary>
/// Входящее сообщение от адаптера, ждущее выдачи терминалу.
/// </summary>
public class InboxMessageEntity : IExchangeMessage
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public string ExternalId { get; set; } = string.Empty;

    public int AdapterId { get; set; }

    public byte[] Content { get; set; } = Array.Empty<byte>();
}
