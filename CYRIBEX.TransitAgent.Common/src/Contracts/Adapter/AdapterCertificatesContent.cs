/*
 * Wraps a collection of certificate descriptions, which may be null.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterCertificatesContent
    {
        public ICollection<AdapterCertificateContent> Certificates { get; set; }
    }
}
