/*
 * Declares a COM signer interface over CAPICOM's second signer interface whose default member is
 * the signing certificate, marshaled as an interface pointer in both directions.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("771BEF1E-3857-4769-9B4B-0F04903230F4")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Certificate")]
public interface ICPSigner : CAPICOM.ISigner2
{
    [DispId(0)]
    CAPICOM.ICertificate Certificate
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [param: In]
        [param: MarshalAs(UnmanagedType.Interface)]
        set;
    }
}
