/*
 * Packs in-memory files into a zip byte array, and unpacks a zip back into a map from name to
 * bytes, both without touching disk.
 */
using CYRIBEX.TransitAgent.Adapter.Models;
using System.IO.Compression;

namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    public static class CompressHelper
    {
        public const string MESSAGE_FILE_NAME = "message.json";

        public const string ARCHIVE_FILE_NAME = "archive.zip";

        public static byte[] CompressToZip(SimpleFile[] files)
        {
            using (var memoryStream = new MemoryStream())
            {
                // The archive is disposed before ToArray so that its central directory is written
                // into the stream; reading the stream any earlier would give an incomplete zip.
                using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create))
                {
                    // Each file becomes one entry named by FileName and holding its whole Blob; an
                    // empty array yields a zip with no entries.
                    foreach (var file in files)
                    {
                        using (var entryStream = archive.CreateEntry(file.FileName).Open())
                        {
                            entryStream.Write(file.Blob, 0, file.Blob.Length);
                        }
                    }
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Returns entry bytes keyed by entry.Name, which has no folder path; folder entries are
        /// skipped. Two entries with the same name in different folders make Add throw.
        /// </summary>
        public static async Task<IDictionary<string, byte[]>> UnpackZipAsync(byte[] zip, CancellationToken cancellationToken = default)
        {
            var result = new Dictionary<string, byte[]>();

            await using (var stream = new MemoryStream(zip))
            {
                // The archive is opened with leaveOpen set, and the outer using disposes the
                // stream after the archive.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
                {
                    foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                    {
                        await using (var entryMemoryStream = new MemoryStream())
                        {
                            await using (var entryStream = entry.Open())
                            {
                                // Entry streams yield decompressed bytes. They are copied into a
                                // fresh buffer for each entry, so each dictionary value is its own
                                // array.
                                await entryStream.CopyToAsync(entryMemoryStream, cancellationToken);

                                result.Add(entry.Name, entryMemoryStream.ToArray());
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
