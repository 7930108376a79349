/*
 * CAdES signature types as the CAdES COM library numbers them; the values skip, for example BES is
 * 1 and T is 5.
 */
namespace CAdESCOM
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("e00b169c-ae7f-45d5-9c56-672e2b8942e0", "CAdESCOM.CADESCOM_CADES_TYPE")]
    public enum CADESCOM_CADES_TYPE
    {
        CADESCOM_CADES_DEFAULT = 0,
        CADESCOM_CADES_BES = 1,
        CADESCOM_CADES_T = 5,
        CADESCOM_CADES_X_LONG_TYPE_1 = 93
    }
}
