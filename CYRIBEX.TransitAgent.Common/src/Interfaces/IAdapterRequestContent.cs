/*
 * Adapter message view: request type plus raw payload bytes.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IAdapterRequestContent
    {
        AdapterRequestType Type { get; }

        byte[] Content { get; }
    }
}
