// Stand-in for the GardeRen bank's check of HTTP message signatures on signed calls: the Content-Digest header
// (sha-256 / sha-512 of the body) and the X-Signature-Input / X-Signature pair.
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace GardeRenBank;

public static class Signatures
{
    public static bool DigestMatches(string header, byte[] body)
    {
        var match = Regex.Match(header, @"^\s*(sha-256|sha-512)=:([A-Za-z0-9+/=]*):\s*$");
        if (!match.Success)
            return false;
        var hash = match.Groups[1].Value == "sha-256" ? SHA256.HashData(body) : SHA512.HashData(body);
        return Convert.ToBase64String(hash) == match.Groups[2].Value;
    }

    /// <summary>A signed call carries all three headers under one label, and its input covers content-digest.</summary>
    public static string? Check(IHeaderDictionary headers)
    {
        var input = headers["X-Signature-Input"].ToString();
        var signature = headers["X-Signature"].ToString();
        if (headers["Content-Digest"].ToString().Length == 0 || input.Length == 0 || signature.Length == 0)
            return "Signed call requires Content-Digest, X-Signature-Input and X-Signature";

        var inputMatch = Regex.Match(input, @"^([a-z0-9_\-\*\.]+)=\(([^)]*)\)");
        var signatureMatch = Regex.Match(signature, @"^([a-z0-9_\-\*\.]+)=:([^:]+):$");
        if (!inputMatch.Success || !signatureMatch.Success || inputMatch.Groups[1].Value != signatureMatch.Groups[1].Value)
            return "X-Signature-Input and X-Signature do not form one signature";
        if (!inputMatch.Groups[2].Value.Contains("\"content-digest\""))
            return "Signature does not cover content-digest";
        return null;
    }
}
