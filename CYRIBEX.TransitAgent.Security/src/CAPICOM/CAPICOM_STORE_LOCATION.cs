/*
 * Certificate store locations for CAPICOM; IStore3.Open takes these and defaults to the
 * current-user store, value 2.
 */
namespace CAPICOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("bd26b198-ee42-4725-9b23-afa912434229", "CAPICOM.CAPICOM_STORE_LOCATION")]
    public enum CAPICOM_STORE_LOCATION
    {
        CAPICOM_MEMORY_STORE = 0,
        CAPICOM_LOCAL_MACHINE_STORE = 1,
        CAPICOM_CURRENT_USER_STORE = 2,
        CAPICOM_ACTIVE_DIRECTORY_USER_STORE = 3,
        CAPICOM_SMART_CARD_USER_STORE = 4
    }
}
