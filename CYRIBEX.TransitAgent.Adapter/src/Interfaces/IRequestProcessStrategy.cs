/*
 * One handler per adapter request type: Type names the request it serves, and ExecuteAsync turns
 * raw content bytes into request content.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Adapter.Interfaces
{
    public interface IRequestProcessStrategy
    {
        AdapterRequestType Type { get; }
        Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default);
    }
}
