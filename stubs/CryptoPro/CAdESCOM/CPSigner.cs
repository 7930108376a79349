// Stand-in for the CAdESCOM CPSigner COM class: who signs (certificate, included certificates, PIN).
namespace CAdESCOM
{
    public sealed class CPSigner : ICPSigner6
    {
        public CAPICOM.ICertificate Certificate { get; set; } = null!;

        public CAPICOM.CAPICOM_CERTIFICATE_INCLUDE_OPTION Options { get; set; }
            = CAPICOM.CAPICOM_CERTIFICATE_INCLUDE_OPTION.CAPICOM_CERTIFICATE_INCLUDE_CHAIN_EXCEPT_ROOT;

        public string KeyPin { get; set; } = null!;
    }
}
