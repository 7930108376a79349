/*
 * Signed-data interface that creates, adds and checks CAdES signatures over Content. SignCades and
 * CoSignCades return the signed message as a string, and VerifyCades checks such a string. Member
 * order, gaps and DispIds fix the vtable layout, so reordering them would send calls to the wrong
 * slot.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("16801082-CB55-455B-8BE1-8F25303EDAC9")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Content")]
public interface ICPSignedData5 : ICPSignedData4
{
    [DispId(0)]
    string Content
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }

    [DispId(1)]
    CAPICOM.Signers Signers
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1)]
        get;
    }

    /// <summary>
    /// Reserves five vtable slots, so that SignCades sits at the position the COM object expects;
    /// it is not for calling.
    /// </summary>
    [SpecialName]
    sealed extern void _VtblGap1_5();

    /// <summary>
    /// Signer is passed as a VARIANT and may be omitted. By default this makes an attached
    /// signature of the default CAdES type, encoded as Base64.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(258)]
    string SignCades(
      [In][Optional][MarshalAs(UnmanagedType.Struct)] object Signer,
      [In] CADESCOM_CADES_TYPE CadesType = CADESCOM_CADES_TYPE.CADESCOM_CADES_DEFAULT,
      [In] bool bDetached = false,
      [In] CAPICOM_ENCODING_TYPE EncodingType = CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);

    /// <summary>
    /// Adds a signature to an existing signed message. It takes no detached flag and defaults to
    /// the default CAdES type with Base64 output.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(259)]
    string CoSignCades(
      [In][Optional][MarshalAs(UnmanagedType.Struct)] object Signer,
      [In] CADESCOM_CADES_TYPE CadesType = CADESCOM_CADES_TYPE.CADESCOM_CADES_DEFAULT,
      [In] CAPICOM_ENCODING_TYPE EncodingType = CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);

    /// <summary>
    /// Returns nothing: a failed check comes back as a failing HRESULT, which .NET raises as a
    /// COMException. bDetached defaults to false.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(260)]
    void VerifyCades(
      [In] [MarshalAs(UnmanagedType.BStr)] string SignedMessage,
      [In] CADESCOM_CADES_TYPE CadesType = CADESCOM_CADES_TYPE.CADESCOM_CADES_DEFAULT,
      [In] bool bDetached = false);

    /// <summary>
    /// Reserves one slot between VerifyCades and ContentEncoding to keep the vtable aligned.
    /// </summary>
    [SpecialName]
    sealed extern void _VtblGap2_1();

    [DispId(262)]
    CADESCOM_CONTENT_ENCODING_TYPE ContentEncoding
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(262)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(262)]
        [param: In]
        set;
    }
}
