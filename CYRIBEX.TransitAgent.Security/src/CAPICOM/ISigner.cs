/*
 * Signer interface with one read-write Certificate property that passes an ICertificate interface
 * pointer in both directions; DispId 0 and DefaultMember make it the default member.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Certificate"), TypeIdentifier, Guid("51017B88-1913-49AD-82BE-6BB7C417DCF2")]
    public interface ISigner
    {
        [DispId(0)]
        ICertificate Certificate { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
    }
}
