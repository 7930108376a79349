/*
 * Exposes application version and title strings.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IAppInfoService
    {
        string Version { get; }
        string Title { get; }
    }
}
