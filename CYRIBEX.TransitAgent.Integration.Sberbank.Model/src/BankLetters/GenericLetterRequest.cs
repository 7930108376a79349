using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.BankLetters;

/// <summary>
/// Outgoing letter or application to the bank. Date is not nullable, so if it is never set it holds
/// DateTime.MinValue.
/// </summary>
public sealed class GenericLetterRequest
{
  /// <summary>
  /// Номер письма или заявления в банк.
  /// </summary>
  public string? Number { get; set; }

  /// <summary>
  /// Дата создания документа.
  /// </summary>
  public DateTime Date { get; set; }

  /// <summary>
  /// Подписи 
  /// </summary>
  public List<DigestSignature>? DigestSignatures { get; set; }

  /// <summary>
  /// Идентификатор документа на стороне 3-ей системы.
  /// </summary>
  public string? ExternalId { get; set; }

  /// <summary>
  /// Код типа заявления или письма.
  /// </summary>
  public string? TypeCode { get; set; }

  /// <summary>
  /// 	Текст письма или заявления в банк.
  /// </summary>
  public string? Text { get; set; }

  /// <summary>
  /// Files referenced by id in MongoDb, not sent inline.
  /// </summary>
  public IEnumerable<BfAttachment>? BfAttachments { get; set; }
}
