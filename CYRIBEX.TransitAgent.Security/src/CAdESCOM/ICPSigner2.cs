/*
 * Next signer interface version with its own GUID; it only redeclares Certificate at DispId 0 so
 * that it stays the default member on this type.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM
{
  [Guid("AF1E9D40-68D6-4B25-800D-6F8CBDF13392")]
  [TypeIdentifier]
  [ComImport]
  [DefaultMember("Certificate")]
  public interface ICPSigner2 : ICPSigner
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
}
