/*
 * XML signature placements for CAdESCOM: enveloped is 0, enveloping is 1 and template is 2, passed
 * to the library as these integers.
 */
namespace CAdESCOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("e00b169c-ae7f-45d5-9c56-672e2b8942e0", "CAdESCOM.CADESCOM_XML_SIGNATURE_TYPE")]
    public enum CADESCOM_XML_SIGNATURE_TYPE
    {
        CADESCOM_XML_SIGNATURE_TYPE_ENVELOPED = 0,
        CADESCOM_XML_SIGNATURE_TYPE_ENVELOPING = 1,
        CADESCOM_XML_SIGNATURE_TYPE_TEMPLATE = 2
    }
}
