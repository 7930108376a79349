/*
 * Signed-data interface that exposes Content as a read-write BSTR string at DispId 0, which
 * DefaultMember also names as the object's default member.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("AE9C454B-FC65-4C10-B130-CD9B45BA948B"), DefaultMember("Content")]
    public interface ISignedData
    {
        [DispId(0)]
        string Content { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
    }
}
