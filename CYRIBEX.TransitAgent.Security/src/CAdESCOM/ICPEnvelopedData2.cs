/*
 * Extends the enveloped-data interface with recipient access, string encryption and decryption,
 * and a content-encoding setting. Encrypt returns the enveloped message as a string, and Decrypt
 * takes such a string. Calls go through the COM vtable in declaration order, so the members, gaps
 * and DispIds must stay in this order for each call to reach the right slot.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("CD30EF83-0201-44C5-BB93-A4C2A6660D65")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Content")]
public interface ICPEnvelopedData2 : ICPEnvelopedData
{
#pragma warning disable 108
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

    /// <summary>
    /// Reserves one vtable slot so that Recipients lands at the position the COM object expects; it
    /// exists for layout only and is not for calling.
    /// </summary>
    [SpecialName]
    sealed extern void _VtblGap1_1();

    [DispId(2)]
    CAPICOM.Recipients Recipients
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2)]
        get;
    }

    /// <summary>
    /// When the argument is omitted, EncodingType is Base64, so the result comes back as Base64
    /// text.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(3)]
    string Encrypt([In] CAPICOM.CAPICOM_ENCODING_TYPE EncodingType = CAPICOM.CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    void Decrypt(
      [In] [MarshalAs(UnmanagedType.BStr)] string EnvelopedMessage);

    /// <summary>
    /// DispId 256 lies outside the base interface's numbering; this property sets the encoding type
    /// applied to Content.
    /// </summary>
    [DispId(256)]
    CADESCOM_CONTENT_ENCODING_TYPE ContentEncoding
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(256)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(256)]
        [param: In]
        set;
    }
}
