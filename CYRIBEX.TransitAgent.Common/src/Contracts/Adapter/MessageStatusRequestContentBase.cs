/*
 * Base for message status requests; subclasses choose the enum type T used by Type.
 */
using System;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public abstract class MessageStatusRequestContentBase<T> where T : Enum
    {
        public string ExternalId { get; set; }

        public T Type { get; set; }

        public string UserHash { get; set; }
    }
}
