/*
 * Next signed-data interface version in the chain, with its own GUID; it only redeclares the
 * default Content property, which is marshaled as a BSTR string.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("782964D8-94BF-4C1D-A6CF-FA9360E5C54F")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Content")]
  public interface ICPSignedData3 : ICPSignedData2
  {
    [DispId (0)]
    string Content
    {
      [MethodImpl(MethodImplOptions.InternalCall)]
      [return: MarshalAs(UnmanagedType.BStr)]
      [DispId (0)]
      get;
      [MethodImpl(MethodImplOptions.InternalCall)]
      [DispId (0)]
      [param: In]
      [param: MarshalAs(UnmanagedType.BStr)]
      set;
    }
  }
