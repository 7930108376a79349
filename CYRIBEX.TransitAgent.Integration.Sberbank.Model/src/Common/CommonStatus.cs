using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

/// <summary>
/// Status of a bank document. BankStatus is a non-nullable enum, so an absent value reads as
/// UNKNOWN, the first member.
/// </summary>
public sealed class CommonStatus
{
  /// <summary>
  /// Дата-время создания документа или изменения статуса
  /// </summary>
  public DateTime? CreateDateTime { get; set; }

  /// <summary>
  /// Статус документа в банке
  /// </summary>
  public BankStatus BankStatus { get; set; }

  /// <summary>
  /// Пометка сотрудника Банка к статусу документа
  /// </summary>
  public string? BankComment { get; set; }

  /// <summary>
  /// Уникальный идентификатор документа в банке.
  /// </summary>
  public string? CrucialFieldsHash { get; set; }

  /// <summary>
  /// Номер документа.
  /// </summary>
  public string? Number { get; set; }

  /// <summary>
  /// Идентификатор документа в внешней системе.
  /// </summary>
  public string? ParentDocumentNumber { get; set; }

  /// <summary>
  /// Счет организации.
  /// </summary>
  public string? PayerAccount { get; set; }

  /// <summary>
  /// Код ошибки документа в банке.
  /// </summary>
  public string? ErrorCode { get; set; }
}
