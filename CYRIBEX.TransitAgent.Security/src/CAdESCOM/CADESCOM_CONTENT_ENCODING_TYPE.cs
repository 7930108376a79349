/*
 * Content encoding codes: 0 turns a string into UCS-2LE, and 1 decodes base64 into binary.
 */
namespace CAdESCOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("e00b169c-ae7f-45d5-9c56-672e2b8942e0", "CAdESCOM.CADESCOM_CONTENT_ENCODING_TYPE")]
    public enum CADESCOM_CONTENT_ENCODING_TYPE
    {
        CADESCOM_STRING_TO_UCS2LE = 0,
        CADESCOM_BASE64_TO_BINARY = 1
    }
}
