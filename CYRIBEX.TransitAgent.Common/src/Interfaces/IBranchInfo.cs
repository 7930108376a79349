/*
 * Branch identity: numeric BranchId and a short name.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IBranchInfo
    {
        int BranchId { get; }
        string NameShort { get; }
    }
}
