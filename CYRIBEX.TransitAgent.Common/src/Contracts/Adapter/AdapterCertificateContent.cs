/*
 * Describes one certificate by serial number, issuer and subject. Both validity dates are
 * nullable, so either bound may be missing.
 */
using System;

namespace CYRIBEX.TransitAgent.Common.Contracts.Adapter
{
    public class AdapterCertificateContent
    {
        public string SerialNumber { get; set; }
        public string IssuerName { get; set; }
        public string SubjectName { get; set; }
        public DateTime? ValidFromDate { get; set; }
        public DateTime? ValidToDate { get; set; }
    }
}
