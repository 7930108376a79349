/*
 * Builds To1CMapperFactory mappers from JSON configs written to temporary files and checks their
 * 1C output. The cases cover constant, path and script fields, the account section, optional
 * fields, rejected configs and a failing script. The order test first drives
 * MappedDocument.Form1CDocument directly with lazily read sections, then runs a whole mapper with
 * a slow first payment, and expects source order in both cases.
 */
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Mapping.MappingTools;

namespace CYRIBEX.TransitAgent.Tests.Mapping;

public class To1CMapperTests
{
    /// <summary>
    /// CreateMapper takes a file path, so each config goes to a uniquely named temp file; the files
    /// are left behind.
    /// </summary>
    private static string WriteConfig(string json)
    {
        var path = Path.Combine(Path.GetTempPath(), $"to1c-{Guid.NewGuid():N}.json");
        File.WriteAllText(path, json);
        return path;
    }

    [Fact]
    public void JsonStatement_To1C_WithConstPathScriptFieldsAndAccountSection()
    {
        var config = WriteConfig("""
        {
          "Format": "Json",
          "GroupHeader": { "Fields": {
              "ВерсияФормата": { "Const": "1.03" },
              "Кодировка": { "Const": "cp866" },
              "РасчСчет": { "Path": "account" } }, "AppendNewLine": true },
          "CheckingAccountGroup": { "Fields": { "ДатаНачала": { "Path": "from" } } },
          "PaymentInfoRoot": { "Path": "payments[*]" },
          "PaymentInfo": { "Fields": {
              "Номер": { "Path": "number" },
              "Сумма": { "Script": "v = element.GetPathElement('amount').Value\nresult = v.replace(',', '.')" },
              "Назначение": { "Path": "purpose", "Optional": true, "NewLine": true },
              "Код": { "Path": "code", "Optional": true } } }
        }
        """);
        // The amount uses a decimal comma, which the Сумма script replaces with a dot, giving
        // Сумма=10.5.
        var source = Encoding.UTF8.GetBytes("""
            {"account": "40702810900000000001", "from": "2024-03-01",
             "payments": [{"number": "7", "amount": "10,5", "purpose": "За товар"}]}
            """);

        var mapper = To1CMapperFactory.CreateMapper(config);
        var result = mapper.MapTo1CFormatParallel(source);

        var n = Environment.NewLine;
        Assert.Equal(866, mapper.GetEncodingForExport().CodePage);
        // The header fields come first, followed by a blank line from AppendNewLine, then the
        // account fields inside СекцияРасчСчет and КонецРасчСчет. The payment fields follow, with
        // an extra blank line after Назначение from NewLine and no line for the absent optional
        // Код. КонецДокумента and КонецФайла close the text, with no trailing line break.
        Assert.Equal($"1CClientBankExchange{n}ВерсияФормата=1.03{n}Кодировка=cp866{n}РасчСчет=40702810900000000001{n}{n}" +
                     $"СекцияРасчСчет{n}ДатаНачала=2024-03-01{n}КонецРасчСчет{n}" +
                     $"Номер=7{n}Сумма=10.5{n}Назначение=За товар{n}{n}КонецДокумента{n}КонецФайла",
            mapper.GetEncodingForExport().GetString(result));
    }

    [Theory]
    [InlineData("""{ "Format": "xml", "GroupHeader": { "Fields": {} }, "PaymentInfo": { "Fields": {} } }""")]
    [InlineData("""{ "GroupHeader": { "Fields": {} }, "PaymentInfo": { "Fields": {} } }""")]
    [InlineData("{ not json")]
    public void CreateMapper_GivesNull_ForUnknownOrMissingFormatOrBrokenConfig(string json)
    {
        // A lowercase "xml" format counts as unknown, like a missing one, and neither these cases
        // nor unparsable JSON throw.
        Assert.Null(To1CMapperFactory.CreateMapper(WriteConfig(json)));
    }

    [Fact]
    public void FailingScriptOfRequiredField_WritesEmptyValue_AndMappingGoesOn()
    {
        var config = WriteConfig("""
        { "Format": "Xml", "GroupHeader": { "Fields": {} }, "PaymentInfoRoot": { "Path": "Ntry" },
          "PaymentInfo": { "Fields": { "Сумма": { "Script": "1 / 0" }, "Номер": { "Path": "Id" } } } }
        """);
        var mapper = To1CMapperFactory.CreateMapper(config);

        var text = mapper.GetEncodingForExport().GetString(
            mapper.MapTo1CFormatParallel(Encoding.UTF8.GetBytes("<Doc><Ntry><Id>5</Id></Ntry></Doc>")));

        // The dividing script fails, yet its required field is still written with an empty value,
        // and Номер after it is mapped.
        Assert.Contains($"Сумма={Environment.NewLine}Номер=5{Environment.NewLine}КонецДокумента", text);
    }

    [Fact]
    public void ManyPayments_AreWrittenInSourceOrder()
    {
        var numbers = Enumerable.Range(1, 300).ToList();
        // The first section is slower to read than the others: it waits until another one is read.
        var read = 0;
        // Each section is lazy, so its body runs only when Form1CDocument reads it. Section 1
        // spins until another section has been read, for at most 5 seconds, and every other
        // section bumps the counter.
        var sections = numbers.Select(i => Enumerable.Range(i, 1).Select(n =>
        {
            if (n == 1) SpinWait.SpinUntil(() => Volatile.Read(ref read) > 0, 5000); else Interlocked.Increment(ref read);
            return $"{n};";
        }));
        var document = new MappedDocument { Header = [], CheckingAccountGroup = [], Sections = sections };
        using var stream = new MemoryStream();
        document.Form1CDocument(stream, false, Encoding.UTF8);
        // Whatever order the sections are read in, they must be written in source order after the
        // bare header line, since Header and CheckingAccountGroup are empty.
        Assert.Equal($"1CClientBankExchange{Environment.NewLine}{string.Concat(numbers.Select(i => $"{i};"))}КонецФайла",
            new StreamReader(stream).ReadToEnd());

        var mapper = To1CMapperFactory.CreateMapper(WriteConfig("""
        { "Format": "Json", "GroupHeader": { "Fields": {} }, "PaymentInfoRoot": { "Path": "payments[*]" },
          "PaymentInfo": { "Fields": { "Номер": { "Script": "import time\nv = element.GetPathElement('number').Value\nif v == '1': time.sleep(2)\nresult = v" } } } }
        """)); // the first payment is the slowest to map
        var source = JsonConvert.SerializeObject(new { payments = numbers.Select(i => new { number = i.ToString() }) });
        var text = mapper.GetEncodingForExport().GetString(mapper.MapTo1CFormatParallel(Encoding.UTF8.GetBytes(source)));

        // The Номер values pulled from the text must run 1 to 300 in order, even though payment 1
        // sleeps for two seconds.
        Assert.Equal(numbers, Regex.Matches(text, @"Номер=(\d+)").Select(m => int.Parse(m.Groups[1].Value)));
    }
}
