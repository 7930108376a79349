namespace CYRIBEX.TransitAgent.Common.Contracts;

/// <summary>
/// Контракт общего файла с вложениями
/// </summary>
public class AttachmentFile : CommonFile
{
    /// <summary>
    /// Размер файла
    /// </summary>
    public int FileSize { get; set; }

    /// <summary>
    /// Mime тип файла
    /// </summary>
    public string? MimeType { get; set; }

    /// <summary>
    /// Id вложения
    /// </summary>
    public string? ExternalId { get; set; }

    /// <summary>
    /// Перетаскивание файла для добавления документа
    /// </summary>
    public bool IsDocument { get; set; }
}
