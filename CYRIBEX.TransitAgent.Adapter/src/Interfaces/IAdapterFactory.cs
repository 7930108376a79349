/*
 * Identifies one adapter kind and builds an ApplicationServiceArgs for it.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Adapter.Services;

namespace CYRIBEX.TransitAgent.Adapter.Interfaces
{
    public interface IAdapterFactory
    {
        public AdapterId AdapterId { get; }
        
        ApplicationServiceArgs CreateArgs();
    }
}
