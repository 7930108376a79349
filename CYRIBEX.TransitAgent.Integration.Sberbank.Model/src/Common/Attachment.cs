namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;


/// <summary>
/// Attachment carried inline, with its content, type and file name held as strings.
/// </summary>
public sealed class Attachment
{
  /// <summary>
  /// Содержимое вложения
  /// </summary>
  public string? Content { get; set; }

  /// <summary>
  /// MIME-тип вложения
  /// </summary>
  public string? MimeType { get; set; }

  /// <summary>
  /// Имя файла с вложением
  /// </summary>
  public string? Name { get; set; }
}
