/*
 * Signer interface that, besides the certificate, exposes the certificate include option and a key
 * PIN. Its vtable gaps hold the slots between members, so Options and KeyPin land where the COM
 * object expects them, and the members must not be reordered.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("0FD68D28-1AAB-4AFE-B2C3-DC9CEF7B6BB4")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Certificate")]
public interface ICPSigner6 : ICPSigner5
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

    /// <summary>
    /// Reserves one vtable slot ahead of Options.
    /// </summary>
    [SpecialName]
    sealed extern void _VtblGap1_2();

    /// <summary>
    /// The setter's value is marked optional; the property sets which certificates the COM object
    /// includes when signing.
    /// </summary>
    [DispId(3)]
    CAPICOM.CAPICOM_CERTIFICATE_INCLUDE_OPTION Options
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [param: In]
        [param: Optional]
        set;
    }

    /// <summary>
    /// Reserves ten vtable slots, which places KeyPin at its expected position.
    /// </summary>
    [SpecialName]
    sealed extern void _VtblGap2_10();

    /// <summary>
    /// PIN for the signer's key, held as a BSTR string.
    /// </summary>
    [DispId(264)]
    string KeyPin
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(264)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(264)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }
}
