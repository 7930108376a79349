/*
 * Compares the descriptor compiled into ConfigReflection with the serialized descriptor written
 * into the generated ConfigReflection.cs source. It collects every quoted base64 fragment between
 * the FromBase64String call and the FromGeneratedCode call, joins them, and compares the decoded
 * bytes with Descriptor.SerializedData.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace CYRIBEX.TransitAgent.Tests.Grpc;

public class ConfigDescriptorTests
{
    [Fact]
    public void GeneratedConfigDescriptor_EqualsTheOneIn006ConfigReflection()
    {
        var source = File.ReadAllText(Path.Combine(RepositoryRoot(), "CYRIBEX.TransitAgent.Grpc", "src", "ConfigReflection.cs"));
        var start = source.IndexOf("FromBase64String(", StringComparison.Ordinal);
        var end = source.IndexOf("descriptor = pbr::FileDescriptor.FromGeneratedCode", start, StringComparison.Ordinal);
        // The generated source splits the base64 text across many string literals, so every quoted
        // run in that span is concatenated in order.
        var base64 = string.Concat(Regex.Matches(source[start..end], "\"([A-Za-z0-9+/=]*)\"").Select(m => m.Groups[1].Value));

        Assert.Equal(Convert.FromBase64String(base64), ConfigReflection.Descriptor.SerializedData.ToByteArray());
    }

    /// <summary>
    /// Starts from this file's compile-time path, supplied by CallerFilePath, and climbs parent
    /// directories until one contains CYRIBEX.TransitAgent.Grpc. Passing the root throws
    /// DirectoryNotFoundException.
    /// </summary>
    private static string RepositoryRoot([CallerFilePath] string path = "")
    {
        var dir = new DirectoryInfo(Path.GetDirectoryName(path)!);
        while (!Directory.Exists(Path.Combine(dir.FullName, "CYRIBEX.TransitAgent.Grpc")))
        {
            dir = dir.Parent ?? throw new DirectoryNotFoundException("CYRIBEX.TransitAgent.Grpc not found above " + path);
        }

        return dir.FullName;
    }
}
