/*
 * Store interface whose single read-only member, Certificates, returns the store's certificate
 * collection as an interface pointer and is the default member.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("E860EF75-1B63-4254-AF47-960DAA3DD337"), DefaultMember("Certificates")]
    public interface IStore
    {
        [DispId(0)]
        ICertificates Certificates { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
