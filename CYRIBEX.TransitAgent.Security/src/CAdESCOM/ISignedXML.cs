/*
 * Declares a COM interface for signing and verifying XML held in Content. It does not derive from
 * a CAPICOM interface, so its vtable starts with its own members, and their order must stay as it
 * is.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM
{
  [ComImport]
  [Guid("4B7AB972-0660-4556-A1B1-58B08E912203")]
  [DefaultMember("Content")]
  [TypeIdentifier]
  public interface ISignedXML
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
    CAPICOM.Signers Signers { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] [DispId(1)] get; }

    /// <summary>
    /// Signer is passed as a VARIANT and may be omitted; the signed XML is returned as a BSTR
    /// string. XPath is optional.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [DispId(2)]
    string Sign(
      [In][Optional][MarshalAs(UnmanagedType.Struct)] object Signer,
      [In][MarshalAs(UnmanagedType.BStr)] string XPath = "");

    /// <summary>
    /// Returns nothing; a failed check comes back as a failing HRESULT, which .NET raises as a
    /// COMException.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(3)]
    void Verify(
      [In][MarshalAs(UnmanagedType.BStr)] string SignedMessage,
      [In][MarshalAs(UnmanagedType.BStr)] string XPath = "");

    /// <summary>
    /// SignatureType selects the kind of XML signature used by Sign.
    /// </summary>
    [DispId(4)]
    CADESCOM_XML_SIGNATURE_TYPE SignatureType
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(4)]
      get;
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId(4)]
      [param: In]
      set;
    }
  }
}
