/*
 * Declares an empty public class with no members, state or behavior.
 */
using JetBrains.Annotations;

namespace CYRIBEX.TransitAgent.Localization
{
    /// <summary>
    /// Marks the class as used so JetBrains inspections raise no unused-symbol warning.
    /// </summary>
    [UsedImplicitly]
    public class SharedLocalization
    {
    }
}
