/*
 * Encoding choices as ICertificate2.Export takes them: base64 is 0, binary is 1 and any is -1.
 */
namespace CAPICOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("bd26b198-ee42-4725-9b23-afa912434229", "CAPICOM.CAPICOM_ENCODING_TYPE")]
    public enum CAPICOM_ENCODING_TYPE
    {
        CAPICOM_ENCODE_ANY = -1,
        CAPICOM_ENCODE_BASE64 = 0,
        CAPICOM_ENCODE_BINARY = 1
    }
}
