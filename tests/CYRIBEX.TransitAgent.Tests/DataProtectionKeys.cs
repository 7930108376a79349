using System.Runtime.CompilerServices;

namespace CYRIBEX.TransitAgent.Tests;

internal static class DataProtectionKeys
{
    /// <summary>
    /// One key ring folder for the whole test run, set before any test: the Linux data protection keeps its machine keys
    /// there, and a folder changed while tests run in parallel would leave secrets protected under another key ring.
    /// </summary>
    [ModuleInitializer]
    internal static void Initialize()
    {
        if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("CYRIBEX_DATA_PROTECTION_KEYS_DIR")))
            Environment.SetEnvironmentVariable("CYRIBEX_DATA_PROTECTION_KEYS_DIR", Path.Combine(Path.GetTempPath(), "transit-test-keys"));
    }
}
