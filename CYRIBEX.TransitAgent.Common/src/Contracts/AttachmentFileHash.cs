using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Common.Contracts;

/// <summary>
/// Контракт хэша файла с вложениями
/// </summary>
public class AttachmentFileHash : IAttachmentHash
{
    /// <summary>
    /// Имя файла
    /// </summary>
    public string? FileName { get; set; }

    /// <summary>
    /// Хэш
    /// </summary>
    public string? Hash { get; set; }

    /// <summary>
    /// Блоб
    /// </summary>
    public byte[]? Blob { get; set; }
}
