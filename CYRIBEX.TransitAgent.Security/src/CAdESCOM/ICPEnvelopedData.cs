/*
 * Declares a COM interface that extends CAPICOM's enveloped-data interface and redeclares its
 * default Content property, marshaled as a BSTR string, so that late-bound callers reach it
 * through DispId 0.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM
{
  [Guid("6192C026-08C2-4FF1-ABAD-3B6072D7E9F0")]
  [TypeIdentifier]
  [ComImport]
  [DefaultMember("Content")]
  public interface ICPEnvelopedData : CAPICOM.IEnvelopedData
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
  }
}
