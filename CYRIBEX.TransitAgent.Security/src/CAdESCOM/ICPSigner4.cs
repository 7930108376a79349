/*
 * Further signer interface version that redeclares only Certificate at DispId 0, keeping the
 * default member available to late-bound callers on this GUID.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM
{
  [Guid("893B73A2-FC0D-4781-87E5-CD93BF02AC19")]
  [TypeIdentifier]
  [ComImport]
  [DefaultMember("Certificate")]
  public interface ICPSigner4 : ICPSigner3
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
