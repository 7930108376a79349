/*
 * Checks the Common helpers: Russian date formatting and GMT+3 to UTC conversion, Base64 hashes,
 * zip archives keyed by entry name, MultiMap, Result, Russian plural forms, and choosing a UI
 * culture for the shipped localizer. The localizer test changes the process culture and always
 * restores it in finally.
 */
using System.Globalization;
using System.IO.Compression;
using System.Text;
using CYRIBEX.TransitAgent.Common;
using CYRIBEX.TransitAgent.Common.Contracts;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Helpers;
using CYRIBEX.TransitAgent.Common.Results;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

namespace CYRIBEX.TransitAgent.Tests.Common;

public class CommonHelpersTests
{
    [Fact]
    public void DateConverter_RuFormatAndGmt3ToUtc()
    {
        // Dates use the day.month.year form with two-digit day and month, and text that is not a
        // date parses to null.
        Assert.Equal("05.03.2024", new DateTime(2024, 3, 5).ToRuDate());
        Assert.Equal(new DateTime(2024, 3, 5), DateConverter.ParseRuDate("05.03.2024"));
        Assert.Null(DateConverter.ParseRuDate("not a date"));
        // The unpadded "5.3.2024" is normalised to "05.03.2024".
        Assert.Equal("05.03.2024", DateConverter.ConvertDateToRuFormat("5.3.2024"));

        // An Unspecified time is treated as GMT+3: 12:00 becomes 09:00 with Kind Utc, while
        // default(DateTime) stays unchanged.
        var utc = new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Unspecified).ToUtc();
        Assert.Equal(new DateTime(2024, 3, 5, 9, 0, 0), utc);
        Assert.Equal(DateTimeKind.Utc, utc.Kind);
        Assert.Equal(default, default(DateTime).ToUtc());
        // 23:30 on 5 March is 20:30 UTC, still 5 March, so the date does not roll back a day.
        Assert.Equal(new DateTime(2024, 3, 5), new DateTime(2024, 3, 5, 23, 30, 0).GetUtcDate());
    }

    [Theory]
    [InlineData(HashAlgorithmName.MD5, "kAFQmDzST7DWlj99KOF/cg==")]
    [InlineData(HashAlgorithmName.SHA256, "ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=")]
    public void ComputeHash_ReturnsBase64(HashAlgorithmName algorithm, string expected)
    {
        // "abc" has the same bytes in ASCII and UTF-8, so the byte overload and the string
        // overload must give the same Base64 hash.
        Assert.Equal(expected, Encoding.ASCII.GetBytes("abc").ComputeHash(algorithm));
        Assert.Equal(expected, HashDataHelper.ComputeHash("abc", Encoding.UTF8, algorithm));
    }

    [Fact]
    public async Task Archive_RoundTripsAndKeysByEntryName()
    {
        var zip = ArchiveHelperAsync.CreateArchive(new[]
        {
            new CommonFile { FileName = ArchiveHelperAsync.MESSAGE_FILE_NAME, Blob = "{}"u8.ToArray() },
            new CommonFile { FileName = "docs/a.txt", Blob = "A"u8.ToArray() }
        });

        var files = await ArchiveHelperAsync.UnpackArchiveAsync(zip);
        // Both unpackers key entries by file name without the folder, so "docs/a.txt" is found as
        // "a.txt".
        Assert.Equal("{}"u8.ToArray(), files[ArchiveHelperAsync.MESSAGE_FILE_NAME]);
        Assert.Equal("A"u8.ToArray(), ArchiveHelperAsync.UnpackArchive(zip)["a.txt"]);

        var sameName = ArchiveHelperAsync.CreateArchive(new[]
        {
            new CommonFile { FileName = "x/a.txt", Blob = new byte[1] },
            new CommonFile { FileName = "y/a.txt", Blob = new byte[1] }
        });
        // "x/a.txt" and "y/a.txt" both reduce to the key "a.txt", and the second one makes
        // UnpackArchive throw ArgumentException.
        Assert.Throws<ArgumentException>(() => ArchiveHelperAsync.UnpackArchive(sameName));
        // ThrowsAny lets a subclass of InvalidDataException also pass for bytes that are not a
        // zip.
        Assert.ThrowsAny<InvalidDataException>(() => ArchiveHelperAsync.UnpackArchive(new byte[] { 1, 2, 3 }));
    }

    [Fact]
    public async Task Archive_WithFolderEntries_UnpacksToItsFiles()
    {
        var zip = ArchiveHelperAsync.CreateArchive(new[]
        {
            new CommonFile { FileName = "docs/", Blob = [] },
            new CommonFile { FileName = "img/", Blob = [] },
            new CommonFile { FileName = "docs/a.txt", Blob = "A"u8.ToArray() }
        });

        // The empty folder entries "docs/" and "img/" are skipped, leaving one file in both the
        // sync and the async result.
        Assert.Equal("A"u8.ToArray(), Assert.Single(ArchiveHelperAsync.UnpackArchive(zip)).Value);
        Assert.Equal("a.txt", Assert.Single(await ArchiveHelperAsync.UnpackArchiveAsync(zip)).Key);
    }

    [Fact]
    public void MultiMap_FirstValueWinsAndEnumeratesEveryValue()
    {
        // MultiMap keeps every value of a key: the indexer returns the first one and refuses
        // writes, enumeration yields all values in insertion order, and Remove drops all values of
        // a key.
        var map = new MultiMap<string, int>();
        map.Add("a", 1);
        map.Add("a", 2);
        map.Add("b", 3);

        Assert.Equal(1, map["a"]);
        Assert.True(map.TryGetValue("b", out var b) && b == 3);
        Assert.False(map.TryGetValue("c", out _));
        Assert.Throws<KeyNotFoundException>(() => map["c"]);
        Assert.Throws<NotImplementedException>(() => map["a"] = 5);
        Assert.Equal(new[] { 1, 2, 3 }, map.Select(p => p.Value));
        Assert.True(map.Remove("a"));
        Assert.Equal(new[] { 3 }, map.Values);
    }

    [Fact]
    public void Result_SuccessAndFailure()
    {
        var ok = Result.Success(5);
        var failed = Result.Failure<int>("bad");

        Assert.True(ok.IsSuccess);
        Assert.Equal(5, ok.Value);
        Assert.False(failed.IsSuccess);
        Assert.Equal("bad", failed.Error);
    }

    [Theory]
    [InlineData(1, "символ")]
    [InlineData(3, "символа")]
    [InlineData(5, "символов")]
    [InlineData(11, "символов")]
    [InlineData(12, "символов")]
    [InlineData(21, "символ")]
    [InlineData(104, "символа")]
    public void ChooseDeclensionForm_FollowsRussianPluralRule(int number, string expected)
    {
        // 1 and 21 take the first form, 3 and 104 the second, and 5, 11 and 12 the third.
        Assert.Equal(expected, number.ChooseDeclensionForm("символ", "символа", "символов"));
    }

    [Theory]
    [InlineData("en", "en-US", "Database")]
    [InlineData("en-US", "en-US", "Database")]
    [InlineData("de", "ru-RU", "База данных")]
    [InlineData(null, "ru-RU", "База данных")]
    public void SetCultureAndGetLocalizer_ReadsTheShippedResourcesInTheChosenCulture(string? language, string culture, string expected)
    {
        // SetCultureAndGetLocalizer changes the current cultures, so they are saved here and
        // restored in finally to keep other tests unaffected.
        var (current, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        try
        {
            // the factory the programs get from AddLocalization() in their host
            var factory = new ServiceCollection().AddLogging().AddLocalization().BuildServiceProvider().GetRequiredService<IStringLocalizerFactory>();
            // "en" resolves to en-US, while "de" and null fall back to ru-RU; the null-forgiving
            // operator only silences the nullable warning for the null case.
            var localizer = LocalizerHelper.SetCultureAndGetLocalizer(language!, factory);

            Assert.Equal(expected, localizer["DATABASE"].Value);
            Assert.Equal(culture, CultureInfo.CurrentCulture.Name);
        }
        finally
        {
            (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (current, uiCulture);
        }
    }
}
