/*
 * Mirrors CAPICOM's encoding values under CAdESCOM's type identifier; because it is a separate
 * type, converting between the two needs a cast.
 */
namespace CAdESCOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("e00b169c-ae7f-45d5-9c56-672e2b8942e0", "CAdESCOM.CAPICOM_ENCODING_TYPE")]
    public enum CAPICOM_ENCODING_TYPE
    {
        CAPICOM_ENCODE_ANY = -1,
        CAPICOM_ENCODE_BASE64 = 0,
        CAPICOM_ENCODE_BINARY = 1
    }
}
