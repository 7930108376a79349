/*
 * Groups a set of CertificateInfo entries under one crypto profile, named by an Alias and a
 * TypeName.
 */
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Crypto
{
    public sealed class CryptoProfileInfo
    {
        public string Alias { get; set; }

        public IEnumerable<CertificateInfo> CertificateInfos { get; set; }

        public string TypeName { get; set; }
    }
}
