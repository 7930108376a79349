/*
 * Signer interface version under a new GUID, redeclaring just the Certificate default property,
 * which is read and written as a COM interface pointer.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM
{
  [Guid("0696D6A9-013A-4A64-8BA5-71727D0D1C4F")]
  [TypeIdentifier]
  [ComImport]
  [DefaultMember("Certificate")]
  public interface ICPSigner3 : ICPSigner2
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
