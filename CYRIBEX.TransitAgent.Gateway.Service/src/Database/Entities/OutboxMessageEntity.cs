/*
 * Mirrors the inbox entity for the other direction, a terminal message waiting for an adapter; Id
 * is generated by the database, and ExternalId and Content start empty rather than null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CYRIBEX.TransitAgent.Gateway.Model;

namespace CYRIBEX.TransitAgent.Gateway.Database.Entities;

/// <summary>
/// Исходящее сообщение от терминала, ждущее отправки адаптеру.
/// </summary>
public class OutboxMessageEntity : IExchangeMessage
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public long Id { get; set; }

    public string ExternalId { get; set; } = string.Empty;

    public int AdapterId { get; set; }

    public byte[] Content { get; set; } = Array.Empty<byte>();
}
