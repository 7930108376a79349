/*
 * Hashed-data interface with one read-only member, Value, which is returned as a BSTR string and
 * marked as the default member with DispId 0.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Value"), TypeIdentifier, Guid("9F7F23E8-06F4-42E8-B965-5CBD044BF27F")]
    public interface IHashedData
    {
        [DispId(0)]
        string Value { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
