/*
 * Holds a single process-wide string in a public field that any caller can reassign.
 */
namespace CYRIBEX.TransitAgent.Security;

public static class Entropy
{
    public static string Value = "<ENTROPY_PLACEHOLDER>";
}
