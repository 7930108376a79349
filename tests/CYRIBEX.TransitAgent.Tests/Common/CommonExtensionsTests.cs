/*
 * Checks the JSON extensions from Common: ToBlob writes enum names and camelCase keys and leaves
 * nulls out, and ToModel reads that back and rejects a JSON null. The tests also cover
 * IsJsonValidForModel, which accepts the output of ToJsonString, and ToModelWithJwt, which reads a
 * model from the middle segment of a dotted token given as bytes or as a string.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;

namespace CYRIBEX.TransitAgent.Tests.Common;

public class CommonExtensionsTests
{
    /// <summary>
    /// Name is nullable, so leaving it unset tests that null members are omitted.
    /// </summary>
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

        // The enum is written by name ("Statement"), not by number, and the key is camelCase.
        Assert.Contains("\"type\": \"Statement\"", json);
        Assert.DoesNotContain("name", json);
        Assert.Equal(DocumentType.Statement, blob.ToModel<Payload>().Type);
    }

    [Fact]
    public void IsJsonValidForModel_ReadsTheJsonOfToJsonString()
    {
        var json = new Payload { Type = DocumentType.Statement, Name = "a" }.ToJsonString();

        Assert.True(json.IsJsonValidForModel<Payload>());
        // JSON without a "type" key is reported as not valid for Payload.
        Assert.False("{\"name\": \"a\"}".IsJsonValidForModel<Payload>());
    }

    [Fact]
    public void ToModel_ThrowsOnJsonNull()
    {
        Assert.Throws<ArgumentException>(() => "null".ToModel<Payload>());
    }

    [Fact]
    public void ToModelWithJwt_ReadsBase64UrlPayloadWithoutPadding()
    {
        // Payload {"name": "a?>~", "type": "Statement"}: base64url with '_' and two '=' cut off.
        const string jwt = "eyJhbGciOiJub25lIn0.eyJuYW1lIjogImE_Pn4iLCAidHlwZSI6ICJTdGF0ZW1lbnQifQ.c2ln";

        var model = System.Text.Encoding.UTF8.GetBytes(jwt).ToModelWithJwt<Payload>();

        Assert.Equal("a?>~", model.Name);
        Assert.Equal(DocumentType.Statement, model.Type);
        // A string with no dots has no payload segment, and reading one throws ArgumentException.
        Assert.Throws<ArgumentException>(() => "no-dots".ToModelWithJwt<Payload>());
    }
}
