/*
 * Chooses which certificates of a chain get included; COM receives the numbers, not the
 * declaration order, so except-root is 0.
 */
namespace CAPICOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("bd26b198-ee42-4725-9b23-afa912434229", "CAPICOM.CAPICOM_CERTIFICATE_INCLUDE_OPTION")]
    public enum CAPICOM_CERTIFICATE_INCLUDE_OPTION
    {
        CAPICOM_CERTIFICATE_INCLUDE_WHOLE_CHAIN = 1,
        CAPICOM_CERTIFICATE_INCLUDE_CHAIN_EXCEPT_ROOT = 0,
        CAPICOM_CERTIFICATE_INCLUDE_END_ENTITY_ONLY = 2
    }
}
