/*
 * Store open modes: 0 to 2 pick the access, while 128 and 256 are separate bits, so for example 1
 * | 128 gives 129.
 */
namespace CAPICOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("bd26b198-ee42-4725-9b23-afa912434229", "CAPICOM.CAPICOM_STORE_OPEN_MODE")]
    public enum CAPICOM_STORE_OPEN_MODE
    {
        CAPICOM_STORE_OPEN_READ_ONLY = 0,
        CAPICOM_STORE_OPEN_READ_WRITE = 1,
        CAPICOM_STORE_OPEN_MAXIMUM_ALLOWED = 2,
        CAPICOM_STORE_OPEN_EXISTING_ONLY = 128,
        CAPICOM_STORE_OPEN_INCLUDE_ARCHIVED = 256
    }
}
