/*
 * Adapter message whose Type tags the raw byte Content and which converts those bytes to a typed
 * model on demand.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterRequestContent : IAdapterRequestContent
    {
        public AdapterRequestType Type { get; set; }
        public byte[] Content { get; set; }

        /// <summary>
        /// Uses the ToModel extension on the bytes. The null-conditional returns null for null
        /// Content rather than throwing.
        /// </summary>
        public T ConvertContent<T>() where T : class, new()
        {
            return Content?.ToModel<T>();
        }
    }
}
