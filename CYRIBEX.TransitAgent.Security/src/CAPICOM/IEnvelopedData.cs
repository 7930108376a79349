/*
 * Enveloped-data interface that exposes only Content, a read-write BSTR string; DefaultMember
 * marks Content as the member used when the object is accessed without a member name.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("F6CB6A20-CC18-4424-AE57-6F2AA3DC2059"), DefaultMember("Content")]
    public interface IEnvelopedData
    {
        [DispId(0)]
        string Content { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
