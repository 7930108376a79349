/*
 * Hash algorithm codes for CAPICOM; COM sees only the integers, so SHA1 must stay 0 and SHA-512
 * must stay 6, whatever order the members are listed in.
 */
namespace CAPICOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("bd26b198-ee42-4725-9b23-afa912434229", "CAPICOM.CAPICOM_HASH_ALGORITHM")]
    public enum CAPICOM_HASH_ALGORITHM
    {
        CAPICOM_HASH_ALGORITHM_SHA1 = 0,
        CAPICOM_HASH_ALGORITHM_MD2 = 1,
        CAPICOM_HASH_ALGORITHM_MD4 = 2,
        CAPICOM_HASH_ALGORITHM_MD5 = 3,
        CAPICOM_HASH_ALGORITHM_SHA_256 = 4,
        CAPICOM_HASH_ALGORITHM_SHA_384 = 5,
        CAPICOM_HASH_ALGORITHM_SHA_512 = 6
    }
}
