/*
 * Pins the exact header names and values of the three structured fields used for HTTP message
 * signatures: the body digest, the signature input and the signature. Each test uses a field
 * through its IStructuredField view and compares GetHeaderValue with a hand-built string.
 */
using System.Security.Cryptography;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;
using HashAlgorithmName = CYRIBEX.TransitAgent.Common.Extensions.HashAlgorithmName;

namespace CYRIBEX.TransitAgent.Tests.Security;

public class HttpMessageSignatureTests
{
    [Fact]
    public void ContentDigestIsTheBodyHash()
    {
        var body = "{\"amount\":100}"u8.ToArray();

        // Without an algorithm argument the digest is SHA-512, as the first expected value shows.
        IStructuredField sha512 = new ContentDigestField(body);
        IStructuredField sha256 = new ContentDigestField(body, HashAlgorithmName.SHA256);

        Assert.Equal("Content-Digest", sha512.HeaderName);
        Assert.Equal($"sha-512=:{Convert.ToBase64String(SHA512.HashData(body))}:", sha512.GetHeaderValue());
        Assert.Equal($"sha-256=:{Convert.ToBase64String(SHA256.HashData(body))}:", sha256.GetHeaderValue());
    }

    [Fact]
    public void SignatureInputListsComponentsAndParametersOnce()
    {
        // Duplicates are added on purpose: the header keeps the first @method and the first
        // created value, and the blank component is dropped.
        var parameters = new SignatureParameters()
            .AddComponent("@method").AddComponent("content-digest").AddComponent("@method").AddComponent(" ")
            .AddParameter(new SignatureParameterValue("created", "1700000000"))
            .AddParameter(new SignatureParameterValue(SignatureParameterValue.KeyIdName, "key \"1\" \\ A"))
            .AddParameter(new SignatureParameterValue("created", "1"));

        IStructuredField field = new SignatureInputField("sig1", parameters);

        Assert.Equal("X-Signature-Input", field.HeaderName);
        // The key id shows the escaping, where each quote and each backslash gets a backslash in
        // front of it.
        Assert.Equal("sig1=(\"@method\" \"content-digest\");created=\"1700000000\";keyid=\"key \\\"1\\\" \\\\ A\"",
            field.GetHeaderValue());
        // A parameter set with no components makes GetHeaderValue throw.
        Assert.ThrowsAny<Exception>(() => new SignatureInputField("sig1", new SignatureParameters()).GetHeaderValue());
    }

    [Fact]
    public void SignatureIsOneLine()
    {
        IStructuredField field = new SignatureField("sig1", "AAAA\r\nBBBB\nCC==");

        Assert.Equal("X-Signature", field.HeaderName);
        // Line breaks inside the Base64 signature are removed, so the header value stays on one
        // line.
        Assert.Equal("sig1=:AAAABBBBCC==:", field.GetHeaderValue());
    }
}
