/*
 * Signer interface that repeats the base Certificate property, because an imported COM interface
 * must redeclare inherited members to keep its vtable order from the start.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("625B1F55-C720-41D6-9ECF-BA59F9B85F17"), DefaultMember("Certificate")]
    public interface ISigner2 : ISigner
    {
        [DispId(0)]
        ICertificate Certificate { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }
    }
}
