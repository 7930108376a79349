/*
 * Holds a single public, mutable static string that any code can reassign.
 */
namespace CYRIBEX.TransitAgent.Common.Extensions;

public static class Entropy
{
    public static string Value = "<ENTROPY_PLACEHOLDER>";
}
