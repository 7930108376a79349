using CYRIBEX.TransitAgent.Common.Contracts;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using static System.ArgumentNullException;

namespace CYRIBEX.TransitAgent.Common.Helpers;

public static class ArchiveHelperAsync
{
    public const string MESSAGE_FILE_NAME = "message.json";
    public const string ARCHIVE_FILE_NAME = "archive.zip";
    /// <summary>
    /// Упаковывает файлы в ZIP формат
    /// </summary>
    /// <param name="files">Файлы</param>
    /// <returns>Байтовое представление ZIP архива</returns>
    public static byte[] CreateArchive(IEnumerable<CommonFile> files)
    {
        // Entries are written in the order given, and a duplicate file name makes a second entry
        // with the same name.
        ThrowIfNull(files, nameof(files));
        using var ms = new MemoryStream();
        // leaveOpen is true so the stream is still readable after the archive is disposed;
        // disposing the archive first writes the central directory that ToArray needs.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            foreach (var item in files)
            {
                using var entryStream = zip.CreateEntry(item.FileName).Open();
                entryStream.Write(item.Blob, 0, item.Blob.Length);
            }
        }

        // Only valid after the archive block has closed; reading earlier gives an incomplete ZIP.
        return ms.ToArray();
    }

    /// <summary>
    /// Распаковывает ZIP-архив
    /// </summary>
    /// <param name="blob">ZIP архив, представленный в байтовом формате</param>
    /// <returns>Байтовое представление ZIP архива</returns>
    public static IDictionary<string, byte[]> UnpackArchive(byte[] blob)
    {
        ThrowIfNull(blob, nameof(blob));
        var items = new Dictionary<string, byte[]>();

        using var memoryStream = new MemoryStream(blob);
        using (var zip = new ZipArchive(memoryStream, ZipArchiveMode.Read, true))
        {
            // Folder entries have an empty name and no content, so they are skipped.
            foreach (var entry in zip.Entries.Where(e => e.Name.Length > 0))
            {
                using var entryMemoryStream = new MemoryStream();
                using var entryStream = entry.Open();
                entryStream.CopyTo(entryMemoryStream);
                // The key is the entry name without its folder path, so two entries with the same
                // name in different folders throw on Add.
                items.Add(entry.Name, entryMemoryStream.ToArray());
            }
        }

        return items;
    }

    /// <summary>
    /// Распаковывает ZIP-архив
    /// </summary>
    /// <param name="blob">ZIP архив, представленный в байтовом формате</param>
    /// <returns>Байтовое представление ZIP архива</returns>
    public static async Task<IDictionary<string, byte[]>> UnpackArchiveAsync(byte[] blob, CancellationToken token = default)
    {
        ThrowIfNull(blob, nameof(blob));
        var result = new Dictionary<string, byte[]>();

        using var memoryStream = new MemoryStream(blob);
        using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Read, true))
        {
            // Folder entries have an empty name and no content, so they are skipped.
            foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
            {
                using var entryMemoryStream = new MemoryStream();
                using var entryStream = entry.Open();
                await entryStream.CopyToAsync(entryMemoryStream, token);
                // The key is the entry name without its folder path, so two entries with the same
                // name in different folders throw on Add.
                result.Add(entry.Name, entryMemoryStream.ToArray());
            }
        }

        return result;
    }
}
