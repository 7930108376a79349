/*
 * Collects the adapter's log files from the LOG_DIR folder for a single day or from a given day
 * on, or zips today's files for the gateway's log request. A file is matched to a date by the
 * eight characters after the "log" prefix of its name. Files are read in shared mode because the
 * logger may still be writing to them.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Helpers;
using CYRIBEX.TransitAgent.Adapter.Interfaces.Diagnostic;
using CYRIBEX.TransitAgent.Adapter.Models;
using System.Globalization;

namespace CYRIBEX.TransitAgent.Adapter.Services.Diagnostic;

/// <summary>
/// Reads the log files that LoggerConfiguratorBase writes to LOG_DIR: one a day, "log&lt;yyyyMMdd&gt;.log", and
/// "log&lt;yyyyMMdd&gt;_NNN.log" when a day's file reached its size limit.
/// </summary>
public class LogFileService : ILogFileService
{
    private const string DATE_FORMAT = "yyyyMMdd";

    private readonly IConfigBase _config;

    public LogFileService(IConfigBase config)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
    }

    public SimpleFile GetTodayLogZip()
    {
        var today = DateTime.Today;
        return new SimpleFile
        {
            FileName = $"log{today.ToString(DATE_FORMAT, CultureInfo.InvariantCulture)}.zip",
            Blob = CompressHelper.CompressToZip(GetLogFiles(today))
        };
    }

    /// <summary>
    /// Both filters compare with the date part only, so the time of day in the argument is ignored.
    /// </summary>
    public SimpleFile[] GetLogFiles(DateTime date) => ReadFiles(fileDate => fileDate == date.Date);

    public SimpleFile[] GetLogFilesFromDate(DateTime date) => ReadFiles(fileDate => fileDate >= date.Date);

    private SimpleFile[] ReadFiles(Func<DateTime, bool> dateFilter)
    {
        // LOG_DIR is read on every call, so a folder changed by the terminal applies to the next
        // request; an unset or missing folder gives no files.
        var logDir = _config["LOG_DIR"];
        if (string.IsNullOrEmpty(logDir) || !Directory.Exists(logDir))
        {
            return Array.Empty<SimpleFile>();
        }

        // Ordinal ordering of the paths puts a day's base file before its numbered parts, since
        // "." sorts before "_".
        return Directory.GetFiles(logDir, "log*.log")
            .Where(path => TryGetDate(Path.GetFileNameWithoutExtension(path), out var fileDate) && dateFilter(fileDate))
            .OrderBy(path => path, StringComparer.Ordinal)
            .Select(path => new SimpleFile { FileName = Path.GetFileName(path), Blob = ReadShared(path) })
            .ToArray();
    }

    /// <summary>
    /// Names shorter than the prefix plus eight characters, or with no valid date in that span, are
    /// skipped.
    /// </summary>
    private static bool TryGetDate(string name, out DateTime date)
    {
        date = default;
        return name.Length >= 3 + DATE_FORMAT.Length
            && DateTime.TryParseExact(name.Substring(3, DATE_FORMAT.Length), DATE_FORMAT,
                CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }

    /// <summary>
    /// The logger keeps the file of the day open, so it is read with FileShare.ReadWrite.
    /// </summary>
    private static byte[] ReadShared(string path)
    {
        using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}
