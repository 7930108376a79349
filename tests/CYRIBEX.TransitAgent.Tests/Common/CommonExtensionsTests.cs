using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;

namespace CYRIBEX.TransitAgent.Tests.Common;

public class CommonExtensionsTests
{
    private sealed class Payload
    {
        public DocumentType Type { get; set; }
        public string? Name { get; set; }
    }

    [Fact]
    public void ToBlob_WritesEnumNamesCamelCaseAndSkipsNulls_AndToModelReadsItBack()
    {
        var blob = new Payload { Type = DocumentType.Statement }.ToBlob();
        var json = System.Text.Encoding.UTF8.GetString(blob);

        Assert.Contains("\"type\": \"Statement\"", json);
        Assert.DoesNotContain("name", json);
        Assert.Equal(DocumentType.Statement, blob.ToModel<Payload>().Type);
    }
}
