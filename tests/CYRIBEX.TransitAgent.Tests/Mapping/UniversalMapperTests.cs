/*
 * Runs UniversalMapper schemas over JSON, XML, 1C text, SWIFT MT940 and both Excel formats into
 * JSON, XML and 1C targets. Each test checks the output bytes, the reported encoding, error info
 * keyed by JSON path, and progress callbacks. Schema wraps a properties fragment and optional
 * top-level keys into the object schema the factory parses, and SingleJson maps a source and
 * parses its one document. Other tests pin the foldarray and tailarray kinds, arrays nested under
 * open wildcards, each reader's path forms, value validation and its messages, culture-independent
 * numbers, and the schema lookups a mapper offers.
 */
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters.Swift;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace CYRIBEX.TransitAgent.Tests.Mapping;

public class UniversalMapperTests
{
    /// <summary>
    /// 1C sources and expected 1C output here use the platform line break.
    /// </summary>
    private static readonly string N = Environment.NewLine;

    /// <summary>
    /// extra is placed before properties, so a non-empty fragment must end with a comma, as every
    /// caller's does.
    /// </summary>
    private static string Schema(string source, string target, string properties, string extra = "") =>
        $$"""{ "type": "object", "sourceFormat": "{{source}}", "targetFormat": "{{target}}", {{extra}} "properties": { {{properties}} } }""";

    /// <summary>
    /// Decodes the only output as UTF-8 whatever encoding the mapper reports, so it suits only
    /// schemas without a targetEncoding.
    /// </summary>
    private static JObject SingleJson(string schema, byte[] source) =>
        JObject.Parse(Encoding.UTF8.GetString(UniversalMapperFactory.CreateMapper(schema).MapToByteArray(source).Single().data));

    [Fact]
    public void Json_ToXml_InWindows1251_WithAttributesNamespaceArraysAndValueTypes()
    {
        // xmlns, given as a constant attribute, becomes the document namespace, so every child is
        // looked up under ns. Missing's path finds no value. Lines wraps each item in a Line
        // element named by itemElementName, while Tag, with no itemElementName, repeats the Tag
        // element itself for each item.
        var schema = Schema("Json", "Xml", """
            "Document": { "type": "object",
              "attributes": { "xmlns": { "type": "string", "const": "urn:test" }, "id": { "type": "string", "path": "$.doc.id" } },
              "properties": {
                "Date": { "type": "string", "format": "date", "path": "$.doc.date" },
                "Sum": { "type": "number", "path": "$.doc.sum" },
                "Urgent": { "type": "boolean", "path": "$.doc.urgent" },
                "Purpose": { "type": "string", "const": "Оплата" },
                "Missing": { "type": "string", "path": "$.doc.missing" },
                "Lines": { "type": "array", "path": "$.doc.lines[*]", "itemElementName": "Line",
                  "items": { "type": "object", "properties": { "N": { "type": "string", "path": "$.doc.lines[*].n" } } } },
                "Tag": { "type": "array", "path": "$.doc.tags[*]", "items": { "type": "string", "path": "$.doc.tags[*]" } } } }
            """, """ "targetEncoding": "windows-1251", """);
        // urgent is the string "1" and is expected back as true; lines and tags feed the two
        // arrays.
        var source = """{"doc": {"id": "A-1", "date": "2024-03-01", "sum": 10.5, "urgent": "1", "lines": [{"n": "x"}, {"n": "y"}], "tags": ["t1", "t2"]}}""";

        var (data, encoding, errors) = UniversalMapperFactory.CreateMapper(schema).MapToByteArray(Encoding.UTF8.GetBytes(source)).Single();

        Assert.Empty(errors);
        Assert.Equal(1251, encoding.CodePage);
        var text = encoding.GetString(data);
        // The declaration names the target encoding, and the bytes are read back with it.
        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"windows-1251\"?>", text);
        XNamespace ns = "urn:test";
        var root = XDocument.Parse(text).Root!;
        Assert.Equal(ns + "Document", root.Name);
        Assert.Equal("A-1", (string?)root.Attribute("id"));
        Assert.Equal(new[] { "2024-03-01", "10.5", "true", "Оплата" },
            new[] { "Date", "Sum", "Urgent", "Purpose" }.Select(e => root.Element(ns + e)!.Value));
        // A path that finds nothing leaves its element out rather than writing it empty.
        Assert.Null(root.Element(ns + "Missing"));
        Assert.Equal(new[] { "x", "y" }, root.Element(ns + "Lines")!.Elements(ns + "Line").Select(l => l.Element(ns + "N")!.Value));
        Assert.Equal(new[] { "t1", "t2" }, root.Elements(ns + "Tag").Select(t => t.Value));
    }

    [Fact]
    public void OneC_ToJson_OneDocumentPerSection_WithProgressAndReadErrorsCollected()
    {
        var schema = Schema("OneC", "Json", """
            "account": { "type": "string", "path": "РасчСчет" },
            "number": { "type": "integer", "path": "Номер" },
            "date": { "type": "string", "format": "date", "path": "Дата" },
            "amount": { "type": "number", "path": "Сумма" }
            """, """ "sourceEncoding": "windows-1251", """);
        // Two payment sections follow the account section; the second one's Сумма is not a number.
        var text = string.Join(N, "1CClientBankExchange", "ВерсияФормата=1.03", "РасчСчет=40702810900000000001",
            "СекцияРасчСчет", "ДатаНачала=01.03.2024", "КонецРасчСчет",
            "СекцияДокумент=Платежное поручение", "Номер=101", "Дата=01.03.2024", "Сумма=1500.00", "КонецДокумента",
            "СекцияДокумент=Платежное поручение", "Номер=102", "Дата=02.03.2024", "Сумма=abc", "КонецДокумента", "КонецФайла");
        var progress = new List<int>();

        // The text is encoded in code page 1251 to match sourceEncoding, and the callback records
        // each value it is given.
        var documents = UniversalMapperFactory.CreateMapper(schema)
            .MapToJson(CodePagesEncoding(1251).GetBytes(text), progress.Add).ToList();

        // There is one callback per produced document, carrying the running count 1 then 2.
        Assert.Equal(new[] { 1, 2 }, progress);
        // Номер becomes the integer 101 and Дата the ISO date 2024-03-01, while the amount keeps
        // its two decimals.
        Assert.Equal("""{"account":"40702810900000000001","number":101,"date":"2024-03-01","amount":1500.00}""",
            documents[0].Document.ToString(Newtonsoft.Json.Formatting.None));
        Assert.Empty(documents[0].ErrorInfo);
        Assert.Equal("102", (string?)documents[1].Document["number"]);
        // Сумма=abc cannot be read as a number, so amount is left out. The failure is kept under
        // the JSON path $.amount, with a message naming the source path.
        Assert.Null(documents[1].Document["amount"]);
        Assert.Equal(ErrorType.FailPath, documents[1].ErrorInfo["$.amount"].Type);
        Assert.StartsWith("Не удалось получить значение по пути Сумма", documents[1].Errors.Single());
    }

    [Fact]
    public void SwiftMt940_ToJson_ReadsFieldsBalanceAndStatementLines()
    {
        // Paths take the form block:tag[:part], and 4:61[*] visits every :61: line. For
        // 2403010301C1500,00NTRFREF101//B1 the expected values show part 1 as the date 240301,
        // part 3 as C, part 5 as 1500,00, part 7 as REF101 and part 8 as B1. 1:3 takes
        // BANKRUMMAXXX from block 1.
        var schema = Schema("Swift", "Json", """
            "reference": { "type": "string", "path": "4:20" },
            "account": { "type": "string", "path": "4:25" },
            "sender": { "type": "string", "path": "1:3" },
            "opening": { "type": "number", "path": "4:60F:4" },
            "lines": { "type": "array", "path": "4:61[*]", "itemElementName": "line", "items": { "type": "object", "properties": {
                "date": { "type": "string", "format": "date", "path": "4:61[*]:1" },
                "mark": { "type": "string", "path": "4:61[*]:3" },
                "amount": { "type": "number", "path": "4:61[*]:5" },
                "owner": { "type": "string", "path": "4:61[*]:7" },
                "bank": { "type": "string", "path": "4:61[*]:8" } } } }
            """);
        // Lines are joined with a bare line feed and block 4 ends with -}; the :86: line between
        // the two :61: lines adds no entry.
        var message = string.Join("\n", "{1:F01BANKRUMMAXXX0000000000}{4:", ":20:STMT1", ":25:40702810900000000001",
            ":28C:1/1", ":60F:C240301RUB1000,00", ":61:2403010301C1500,00NTRFREF101//B1", ":86:Оплата",
            ":61:2403020302D250,50NTRFREF102//B2", ":62F:C240302RUB2249,50", "-}");

        var json = SingleJson(schema, Encoding.UTF8.GetBytes(message));

        // Decimal commas come out as numbers: 1000,00 as 1000.0 and 250,50 as 250.5.
        Assert.Equal("""{"reference":"STMT1","account":"40702810900000000001","sender":"BANKRUMMAXXX","opening":1000.0,"lines":[{"date":"2024-03-01","mark":"C","amount":1500.0,"owner":"REF101","bank":"B1"},{"date":"2024-03-02","mark":"D","amount":250.5,"owner":"REF102","bank":"B2"}]}""",
            json.ToString(Newtonsoft.Json.Formatting.None));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Excel_To1C_ReadsCellsDeclaredRowsAndShiftedCells(bool xlsx)
    {
        // The same sheet is built as .xls or .xlsx, so both readers must give identical output.
        IWorkbook workbook = xlsx ? new XSSFWorkbook() : new HSSFWorkbook();
        var sheet = workbook.CreateSheet("1");
        sheet.CreateRow(0).CreateCell(1).SetCellValue("7701234567");
        var rows = new (string Name, double Amount)[] { ("Ромашка", 1500.5), ("Лютик", 20), ("Клевер", 3) };
        for (var i = 0; i < rows.Length; i++)
        {
            var row = sheet.CreateRow(2 + i);
            row.CreateCell(0).SetCellValue(i + 1);
            row.CreateCell(1).SetCellValue(rows[i].Amount);
            row.CreateCell(2).SetCellValue(rows[i].Name);
        }
        sheet.CreateRow(6).CreateCell(1).SetCellValue(1523.5); // row 5 of the one-row template, moved down by two rows
        using var stream = new MemoryStream();
        workbook.Write(stream);

        // $Rows, with null items, marks the block of rows starting at A3 and is not itself
        // written. docs walks those rows: $XLSItemIndex gives 1, 2, 3, and $Rows[*]:B and :C give
        // the cells of the current row. A null-typed field writes its bare name, which closes each
        // section with КонецДокумента, and numeric cells read as strings come out as 1500.5 and
        // 20.
        var schema = Schema(xlsx ? "Xlsx" : "Xls", "OneC", """
            "$Rows": { "type": "array", "path": "1:A3", "items": { "type": "null" } },
            "ИНН": { "type": "string", "path": "1:B1" },
            "docs": { "type": "array", "path": "$Rows[*]", "itemElementName": "doc", "items": { "type": "object", "properties": {
                "СекцияДокумент": { "type": "string", "const": "Платежное поручение" },
                "Номер": { "type": "integer", "path": "$XLSItemIndex" },
                "Сумма": { "type": "string", "path": "$Rows[*]:B" },
                "Получатель": { "type": "string", "path": "$Rows[*]:C" },
                "КонецДокумента": { "type": "null" } } } },
            "Итого": { "type": "string", "path": "1:B5" }
            """, """ "targetEncoding": "windows-1251", """);

        var (data, encoding, errors) = UniversalMapperFactory.CreateMapper(schema).MapToByteArray(stream.ToArray()).Single();

        Assert.Empty(errors);
        // The 1C target writes only the schema's fields, with no file header or footer line.
        Assert.Equal(string.Join(N, "ИНН=7701234567",
                "СекцияДокумент=Платежное поручение", "Номер=1", "Сумма=1500.5", "Получатель=Ромашка", "КонецДокумента",
                "СекцияДокумент=Платежное поручение", "Номер=2", "Сумма=20", "Получатель=Лютик", "КонецДокумента",
                "СекцияДокумент=Платежное поручение", "Номер=3", "Сумма=3", "Получатель=Клевер", "КонецДокумента",
                "Итого=1523.5"),
            encoding.GetString(data));
    }

    [Fact]
    public void OneC_Target_WritesNumbersInvariant_UnderTheRussianCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // The Russian culture uses a decimal comma, so the dot expected below shows that
            // numbers are written culture-independently.
            LocalizerHelper.SetCulture("ru");
            var schema = Schema("Json", "OneC", """ "Сумма": { "type": "number", "path": "$.sum" } """);

            var (data, encoding, _) = UniversalMapperFactory.CreateMapper(schema).MapToByteArray(Encoding.UTF8.GetBytes("""{"sum": 12345.67}""")).Single();

            Assert.Equal("Сумма=12345.67", encoding.GetString(data));
        }
        finally
        {
            // Puts the saved culture back so later tests on this thread are unaffected.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void Xml_ErrorsInArrayItems_CarryTheItemIndex()
    {
        var schema = Schema("Xml", "Json", """
            "entries": { "type": "array", "path": "/Doc/Ntry", "itemElementName": "entry", "items": { "type": "object", "properties": {
                "amount": { "type": "number", "title": "Сумма", "pattern": "^\\d+$", "path": "/Doc/Ntry[*]/Amt" } } } }
            """);
        // The amounts 1.5 and 3.5 break the pattern, while 2 passes.
        var source = "<Doc><Ntry><Amt>1.5</Amt></Ntry><Ntry><Amt>2</Amt></Ntry><Ntry><Amt>3.5</Amt></Ntry></Doc>";

        var document = UniversalMapperFactory.CreateMapper(schema).MapToJson(Encoding.UTF8.GetBytes(source)).Single();

        // Error keys number array items from 1 and include the itemElementName, so the first and
        // third items appear as entries[1] and entries[3].
        Assert.Equal(new[] { "$.entries[1].entry.amount", "$.entries[3].entry.amount" }, document.ErrorInfo.Keys);
    }

    [Fact]
    public void FoldArray_FlattensNestedArrays_AndTailArray_CountsFromTheRoot()
    {
        // all flattens both wildcard levels into one list. notes sits inside groups, but its root
        // path $.notes[*] is not tied to the group, so each group gets the full notes list.
        var schema = Schema("Json", "Json", """
            "all": { "type": "foldarray", "path": "$.groups[*].items[*]", "itemElementName": "item",
              "items": { "type": "string", "path": "$.groups[*].items[*].v" } },
            "groups": { "type": "array", "path": "$.groups[*]", "itemElementName": "group", "items": { "type": "object", "properties": {
                "notes": { "type": "tailarray", "path": "$.notes[*]", "itemElementName": "note",
                  "items": { "type": "string", "path": "$.notes[*].t" } } } } }
            """);
        var source = """{"groups": [{"items": [{"v": "a"}, {"v": "b"}]}, {"items": [{"v": "c"}]}], "notes": [{"t": "n1"}, {"t": "n2"}]}""";

        var json = SingleJson(schema, Encoding.UTF8.GetBytes(source));

        Assert.Equal("""{"all":["a","b","c"],"groups":[{"notes":["n1","n2"]},{"notes":["n1","n2"]}]}""",
            json.ToString(Newtonsoft.Json.Formatting.None));
    }

    [Fact]
    public void Json_TailArrayWithANestedArray_AndAWildcardStringOverMixedTokens()
    {
        var schema = Schema("Json", "Json", """
            "notes": { "type": "tailarray", "path": "$.notes[*]", "items": { "type": "object", "properties": {
                "tags": { "type": "array", "path": "$.notes[*].tags[*]", "items": { "type": "string", "path": "$.notes[*].tags[*]" } } } } },
            "parts": { "type": "string", "path": "$.parts[*]" }
            """);
        // parts mixes strings with an object; the string field joins the string tokens it matches
        // into xz and reports no error for the object.
        var source = """{"notes": [{"tags": ["a", "b"]}], "parts": ["x", {"y": 1}, "z"]}""";

        var document = UniversalMapperFactory.CreateMapper(schema).MapToJson(Encoding.UTF8.GetBytes(source)).Single();

        Assert.Empty(document.ErrorInfo);
        Assert.Equal("""{"notes":[{"tags":["a","b"]}],"parts":"xz"}""", document.Document.ToString(Newtonsoft.Json.Formatting.None));
    }

    [Fact]
    public void Swift_CountsAnArrayInsideAnArray_AndClearIndexRemovesOnlyTheIndexes()
    {
        var schema = Schema("Swift", "Json", """
            "lines": { "type": "array", "path": "4:61[*]", "items": { "type": "object", "properties": {
                "marks": { "type": "array", "path": "4:61[*]:3[*]", "items": { "type": "string", "path": "4:61[*]:3[*]" } } } } }
            """);
        // Part 3 read through an inner [*] gives one mark per :61: line, counted within the
        // current outer line.
        var message = string.Join("\n", "{4:", ":61:2403010301C1500,00NTRFREF101//B1", ":61:2403020302D250,50NTRFREF102//B2", "-}");

        Assert.Equal("""{"lines":[{"marks":["C"]},{"marks":["D"]}]}""",
            SingleJson(schema, Encoding.UTF8.GetBytes(message)).ToString(Newtonsoft.Json.Formatting.None));
        // ClearIndex strips every bracketed index and keeps the rest of the path.
        Assert.Equal("61x", "61[0]x[1]".ClearIndex());
    }

    [Fact]
    public void OneC_BlankNumbers_AreAbsent_NotReadErrors()
    {
        var schema = Schema("OneC", "Json", """
            "number": { "type": "integer", "path": "Номер" },
            "amount": { "type": "number", "path": "Сумма" }
            """);
        // Номер holds only a space and Сумма holds nothing; both count as absent, so neither a key
        // nor an error appears.
        var text = string.Join(N, "1CClientBankExchange", "СекцияДокумент=Платежное поручение", "Номер= ", "Сумма=", "КонецДокумента", "КонецФайла");

        var document = UniversalMapperFactory.CreateMapper(schema).MapToJson(Encoding.UTF8.GetBytes(text)).Single();

        Assert.Empty(document.ErrorInfo);
        Assert.Equal("{}", document.Document.ToString(Newtonsoft.Json.Formatting.None));
    }

    [Fact]
    public void Xml_AttributesOfSeveralMatches_AndAnArrayInsideTwoOpenArrays()
    {
        // count and codes read an attribute of both A elements: the strings x and y are joined
        // into xy, and the integers 1 and 2 give 3. Each inner array sees only the children of the
        // current outer items, so the second A yields two bs with one c each.
        var schema = Schema("Xml", "Json", """
            "count": { "type": "integer", "path": "/Doc/A/@n" },
            "codes": { "type": "string", "path": "/Doc/A/@code" },
            "as": { "type": "array", "path": "/Doc/A", "items": { "type": "object", "properties": {
                "bs": { "type": "array", "path": "/Doc/A[*]/B", "items": { "type": "object", "properties": {
                    "cs": { "type": "array", "path": "/Doc/A[*]/B[*]/C", "items": { "type": "string", "path": "/Doc/A[*]/B[*]/C[*]" } } } } } } } }
            """);
        var source = """<Doc><A n="1" code="x"><B><C>1</C></B></A><A n="2" code="y"><B><C>2</C></B><B><C>3</C></B></A></Doc>""";

        var json = SingleJson(schema, Encoding.UTF8.GetBytes(source));

        Assert.Equal("""{"count":3,"codes":"xy","as":[{"bs":[{"cs":["1"]}]},{"bs":[{"cs":["2"]},{"cs":["3"]}]}]}""",
            json.ToString(Newtonsoft.Json.Formatting.None));
    }

    /// <summary>
    /// Each case gives one value and one rule. The messages show the count word agreeing with the
    /// number (1 символ, 3 символа, 5 символов), and a blank value fails as Required rather than
    /// against its pattern.
    /// </summary>
    [Theory]
    [InlineData("\"minLength\": 3", "ab", ErrorType.MinLength, "меньше минимально допустимой (3 символа) $.name Имя")]
    [InlineData("\"maxLength\": 5", "abcdef", ErrorType.MaxLength, "больше максимально допустимой (5 символов) $.name Имя")]
    [InlineData("\"maxLength\": 1", "ab", ErrorType.MaxLength, "(1 символ)")]
    [InlineData("\"pattern\": \"^\\\\d+$\"", "12a", ErrorType.Regex, "не соответствует выражению (^\\d+$)")]
    [InlineData("\"pattern\": \"^\\\\d+$\"", " ", ErrorType.Required, "Отсутствует обязательное значение $.name Имя")]
    [InlineData("\"pattern\": \"^\\\\d+$\"", "123", null, null)]
    public void Validation_ReportsTheFirstFailedRule_PerValue(string rule, string value, ErrorType? type, string? message)
    {
        // name is required and preserveEmpty is set, yet a value of a single space still counts as
        // missing.
        var schema = Schema("Json", "Json", $$"""
            "name": { "type": "string", "title": "Имя", {{rule}}, "path": "$.name" },
            "other": { "type": "string", "path": "$.other" }
            """, """ "required": ["name"], "preserveEmpty": true, """);
        var source = Encoding.UTF8.GetBytes(new JObject { ["name"] = value, ["other"] = "x" }.ToString());

        var document = UniversalMapperFactory.CreateMapper(schema).MapToJson(source).Single();

        // A failed rule on name does not stop other from being mapped.
        Assert.Equal("x", (string?)document.Document["other"]);
        if (type == null)
        {
            Assert.Empty(document.ErrorInfo);
            return;
        }
        // There is exactly one message per failing value: the first rule it breaks.
        Assert.Equal(type, document.ErrorInfo["$.name"].Type);
        Assert.Contains(message!, document.Errors.Single());
    }

    [Fact]
    public void SchemaLookups_ListPathParameters_AndFindAnAttributePath()
    {
        var mapper = UniversalMapperFactory.CreateMapper(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "examples", "statement-to-json.schema.json")));

        // The expected titles, their order and their paths come from the shipped example schema.
        var replaces = mapper.GetAvaliableReplaces();

        Assert.Equal(new[] { "Счёт", "Валюта", "Номер", "Дата", "Сумма", "Назначение платежа" }, replaces.Select(r => r.Title));
        Assert.Equal("/Document/BkToCstmrStmt/Stmt/Acct/Ccy", replaces.ElementAt(1).Path);
        // FindAttributePath returns the path and title of the named property, and a path inside an
        // array keeps its [*].
        Assert.Equal(("/Document/BkToCstmrStmt/Stmt/Ntry[*]/Amt", "Сумма"), mapper.FindAttributePath("amount"));
        Assert.Equal((null, null), mapper.FindAttributePath("credit")); // a script leaf has no path
    }

    private static Encoding CodePagesEncoding(int codePage)
    {
        // Code pages such as 1251 are available only after this provider is registered;
        // registration runs on each call.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        return Encoding.GetEncoding(codePage);
    }
}
