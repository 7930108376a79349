namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

/// <summary>
/// Данные о прикреплённом файле в MongoDb.
/// </summary>
public sealed class BfAttachment
{
  /// <summary>
  /// Идентификатор файла в MongoDb.
  /// </summary>
  public string? FileId { get; set; }

  /// <summary>
  /// Имя прикрепленного файла в MongoDb.
  /// </summary>
  public string? FileName { get; set; }
}
