/*
 * Data for creating a certificate request. The two certificate center values are read-only, and
 * only OrganizationName can be set.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface ICertificateRequestCreateInfo
    {
        public string CertificateCenterCode { get; }
        public string CertificateCenterNum { get; }
        public string OrganizationName { get; set; }
    }
}
