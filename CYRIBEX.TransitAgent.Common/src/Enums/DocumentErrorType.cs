/*
 * Document check result: none, warning, error, or both together.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum DocumentErrorType
    {
        None,
        Warning,
        Error,
        ErrorAndWarning,
    }
}
