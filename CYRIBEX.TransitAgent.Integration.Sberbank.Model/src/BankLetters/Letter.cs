using CYRIBEX.TransitAgent.Common.Contracts;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.BankLetters;

/// <summary>
/// Letter in the shape of the common IBankLetter contract. CreateDateTime and ResponseDate are
/// non-nullable and default to DateTime.MinValue when no value is given. Direction and Type use the
/// shared enums.
/// </summary>
public sealed class Letter : IBankLetter
{
  /// <summary>
  /// Идентификатор заявления или письма в банк.
  /// </summary>
  public string? ReqOrLttrId { get; set; }

  /// <summary>
  /// Дата создания заявления или письма в банк
  /// </summary>
  public DateTime CreateDateTime { get; set; }

  /// <summary>
  /// Наименование клиента-организации
  /// </summary>
  public string? OrganizationName { get; set; }

  /// <summary>
  /// Номер организации
  /// </summary>
  public string? OrganizationNumber { get; set; }

  /// <summary>
  /// БИК банка
  /// </summary>
  public string? BankBic { get; set; }

  /// <summary>
  /// Наименование банка из справочника
  /// </summary>
  public string? BankName { get; set; }

  /// <summary>
  /// 	Тема заявления или письма в банк
  /// </summary>
  public string? Subject { get; set; }

  /// <summary>
  /// Текст заявления или письма в банк
  /// </summary>
  public string? Text { get; set; }

  /// <summary>
  /// Наименование категории заявления или письма в банк из справочника
  /// </summary>
  public string? Category { get; set; }

  /// <summary>
  /// Код категории заявления или письма в банк из справочника
  /// </summary>  
  public string? CategoryCode { get; set; }

  /// <summary>
  /// К данному заявлению или письму предусмотрен ответ
  /// </summary>            
  public bool ResponseReq { get; set; }

  /// <summary>
  /// До какой даты должен быть дан ответ по данному документу
  /// </summary> 
  public DateTime ResponseDate { get; set; }

  /// <summary>
  /// Направление письма.
  /// </summary>
  public BankLetterDirection Direction { get; set; }

  /// <summary>
  /// Тип письма.
  /// </summary>
  public BankLetterType Type { get; set; }

  /// <summary>
  /// Вложения
  /// </summary>
  public IEnumerable<AttachmentFile>? Attachments { get; set; }

  /// <summary>
  /// Номер заявления в банк, для которого текущее письмо по интернет-банку является ответом
  /// </summary>
  public string? LinkedDocumentId { get; set; }

  /// <summary>
  /// Идентификатор документа в системах СББОЛ
  /// </summary>
  public string? PreviousSourceId { get; set; }

  /// <summary>
  /// Identifier and conversation id that IBankLetter exposes.
  /// </summary>
  public string? Id { get; set; }
  public string? ConversationId { get; set; }
}
