/*
 * Further version of the signed-data interface under a new GUID that redeclares only Content,
 * keeping it the default member of each derived type.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("42A8CA34-7BF4-48EB-958A-20A6BD26BC42")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Content")]
  public interface ICPSignedData4 : ICPSignedData3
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
