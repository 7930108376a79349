/*
 * Checks how default mappers are picked from a list. GetClientDefault lets a null argument match
 * any value and throws when more than one Default-priority entry fits. GetBankDefault compares
 * format type and form type exactly and returns null when nothing fits. The last test checks that
 * FormatHelper takes the source format from the final extension in any letter case and throws for
 * an extension it does not know.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Mapping.Common;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Helpers;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

namespace CYRIBEX.TransitAgent.Tests.Mapping;

public class LookupTests
{
    /// <summary>
    /// Builds a Statement entry whose mapper comes from a bare object schema naming only the source
    /// and target formats; priority is Default unless a caller passes another.
    /// </summary>
    private static UniversalMapperComplex Complex(string source, string target, FormatType? format, MapperPriority priority = MapperPriority.Default) => new()
    {
        Mapper = UniversalMapperFactory.CreateMapper($$"""{ "type": "object", "sourceFormat": "{{source}}", "targetFormat": "{{target}}" }"""),
        DocumentType = DocumentType.Statement,
        FormatType = format,
        Priority = priority
    };

    [Fact]
    public void DefaultConverter_ClientTakesNullAsAnyAndNeedsOneMatch_BankMatchesFormatTypeExactly()
    {
        var xmlToJson = Complex("Xml", "Json", FormatType.Iso);
        var jsonToOneC = Complex("Json", "OneC", null);
        // The Ogrn twin has the same formats and format type as xmlToJson, yet no lookup below
        // returns it or counts it as a second match.
        var mappers = new[] { Complex("Xml", "Json", FormatType.Iso, MapperPriority.Ogrn), xmlToJson, jsonToOneC };
        var statement = new GetMapperArguments(DocumentType.Statement);

        // Only the source format is set, so the null format type matches any, and only xmlToJson
        // reads Xml.
        Assert.Same(xmlToJson, mappers.GetClientDefault(new GetMapperArguments(DocumentType.Statement, sourceFormat: MappingDocumentFormat.Xml)));
        Assert.Same(jsonToOneC, mappers.GetClientDefault(new GetMapperArguments(DocumentType.Statement).WithTargetFormat(MappingDocumentFormat.OneC)));
        // Without formats both Default entries fit, and two matches throw instead of one being
        // chosen.
        Assert.Throws<InvalidOperationException>(() => mappers.GetClientDefault(statement));
        // With no payment entry the result is null, not an exception.
        Assert.Null(mappers.GetClientDefault(new GetMapperArguments(DocumentType.Payment)));

        // The bank lookup matches a null FormatType only to an entry whose FormatType is null,
        // which is jsonToOneC.
        Assert.Same(jsonToOneC, mappers.GetBankDefault(statement));
        Assert.Same(xmlToJson, mappers.GetBankDefault(new GetMapperArguments(DocumentType.Statement).WithFormatType(FormatType.Iso).WithIsCorrection(false)));
        // Asking for a registry entry rules out xmlToJson, so nothing is found.
        Assert.Null(mappers.GetBankDefault(new GetMapperArguments(DocumentType.Statement).WithFormatType(FormatType.Iso).WithIsInRegistry(true)));
    }

    [Fact]
    public void DefaultForm_ClientTakesNullFormTypeAsAny_BankMatchesItExactly()
    {
        var universal = new FormConfigMapperComplex { DocumentType = DocumentType.Statement, Priority = MapperPriority.Default, FormType = FormType.Universal };
        var forms = new[] { universal, new FormConfigMapperComplex { DocumentType = DocumentType.Statement, Priority = MapperPriority.Default, FormType = FormType.Bank } };

        Assert.Same(universal, forms.GetClientDefault(new GetMapperArguments(DocumentType.Statement, formType: FormType.Universal)));
        // Both forms fit a null form type, so the client lookup throws; the bank lookup below
        // finds none.
        Assert.Throws<InvalidOperationException>(() => forms.GetClientDefault(new GetMapperArguments(DocumentType.Statement)));
        Assert.Same(universal, forms.GetBankDefault(new GetMapperArguments(DocumentType.Statement, formType: FormType.Universal)));
        Assert.Null(forms.GetBankDefault(new GetMapperArguments(DocumentType.Statement)));
    }

    [Theory]
    [InlineData("statement.TXT", MappingDocumentFormat.OneC)]
    [InlineData("a.b.xml", MappingDocumentFormat.Xml)]
    [InlineData("doc.json", MappingDocumentFormat.Json)]
    [InlineData("book.xls", MappingDocumentFormat.Xls)]
    [InlineData("book.Xlsx", MappingDocumentFormat.Xlsx)]
    [InlineData("mt940.sta", null)]
    public void FormatHelper_PicksTheSourceFormatFromTheExtension(string fileName, MappingDocumentFormat? format)
    {
        // A null expected format marks an extension with no known format.
        if (format == null)
            Assert.Throws<NotImplementedException>(() => FormatHelper.GetDocumentSourceFormat(fileName));
        else
            Assert.Equal(format, FormatHelper.GetDocumentSourceFormat(fileName));
    }
}
