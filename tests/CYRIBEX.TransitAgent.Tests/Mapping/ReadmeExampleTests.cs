/*
 * Runs the README example on the files in an examples folder beside the test binaries. One XML
 * statement becomes 1C text through a config-driven Mapper1C and JSON through a schema-driven
 * UniversalMapper. The assertions after the example fix the export encoding, the header, payment
 * sections and footer of the 1C text, and the fields of the JSON. A change to the example files or
 * to either mapper therefore shows up here.
 */
using System.Text;
using CYRIBEX.TransitAgent.Mapping.MappingTools;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Mapper;

namespace CYRIBEX.TransitAgent.Tests.Mapping;

public class ReadmeExampleTests
{
    [Fact]
    public void ReadmeExample_ConvertsTheShippedStatementTo1CAndToJson()
    {
        // --- the README example, as written ---
        string examples = Path.Combine(AppContext.BaseDirectory, "examples");
        byte[] statement = File.ReadAllBytes(Path.Combine(examples, "statement.xml"));

        // A bank statement to 1C text, with a config file
        Mapper1C mapper = To1CMapperFactory.CreateMapper(Path.Combine(examples, "statement-to-1c.json"));
        // The result is decoded with the mapper's own export encoding, windows-1251 as asserted
        // below, so the Cyrillic keys come back intact.
        string text1C = mapper.GetEncodingForExport().GetString(mapper.MapTo1CFormatParallel(statement));
        Console.WriteLine(text1C);

        // A document converted with a schema
        UniversalMapper universal = UniversalMapperFactory.CreateMapper(
            File.ReadAllText(Path.Combine(examples, "statement-to-json.schema.json")));
        // Single also asserts that this schema yields exactly one document for the statement.
        var (json, encoding, errors) = universal.MapToByteArray(statement).Single();
        Console.WriteLine(encoding.GetString(json));
        Console.WriteLine(string.Join(Environment.NewLine, errors));
        // --- end of the example ---

        Assert.Equal("windows-1251", mapper.GetEncodingForExport().WebName);
        Assert.StartsWith("1CClientBankExchange" + Environment.NewLine + "ВерсияФормата=1.03" + Environment.NewLine, text1C);
        Assert.Contains("ДатаСоздания=02.03.2024" + Environment.NewLine, text1C);
        Assert.Contains("РасчСчет=40702810900000000001" + Environment.NewLine, text1C);
        Assert.Contains("СекцияДокумент=Платежное поручение" + Environment.NewLine + "Номер=101" + Environment.NewLine +
                        "Дата=01.03.2024" + Environment.NewLine + "Сумма=1500.00" + Environment.NewLine, text1C);
        Assert.Contains("НазначениеПлатежа=Оплата по счету 7", text1C);
        // the optional purpose of the second payment is missing, so its line is left out
        Assert.Equal(1, CountOf(text1C, "НазначениеПлатежа="));
        Assert.Equal(2, CountOf(text1C, "КонецДокумента" + Environment.NewLine));
        Assert.EndsWith("КонецФайла" + Environment.NewLine, text1C);

        Assert.Empty(errors);
        var doc = Newtonsoft.Json.Linq.JObject.Parse(encoding.GetString(json));
        Assert.Equal("40702810900000000001", (string?)doc["account"]);
        Assert.Equal(2, doc["entries"]!.Count());
        Assert.Equal(1500.00m, (decimal)doc["entries"]![0]!["amount"]!);
        Assert.Equal("2024-03-01", (string?)doc["entries"]![0]!["date"]);
        Assert.True((bool)doc["entries"]![0]!["credit"]!);
        Assert.False((bool)doc["entries"]![1]!["credit"]!);
        // The second entry has no purpose key at all, just as its 1C section has no purpose line.
        Assert.Null(doc["entries"]![1]!["purpose"]);
    }

    /// <summary>
    /// Splitting yields one more piece than there are matches: "a=b=" split on "=" gives three
    /// pieces, so a count of two.
    /// </summary>
    private static int CountOf(string text, string part) => text.Split(part).Length - 1;
}
