namespace CYRIBEX.TransitAgent.Common.Contracts;

/// <summary>
/// Контракт общего файла
/// </summary>
public class CommonFile
{
    /// <summary>
    /// Имя файла
    /// </summary>
    public string FileName { get; set; } = null!;

    /// <summary>
    /// Блоб файла
    /// </summary>
    public byte[] Blob { get; set; } = null!;
}
