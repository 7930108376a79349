/*
 * Second store interface; it only redeclares Certificates, because an imported COM interface must
 * list inherited members itself to keep them at the head of its vtable.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("4DA6ABC4-BDCD-4317-B650-262075B93A9C"), DefaultMember("Certificates"), TypeIdentifier]
    public interface IStore2 : IStore
    {
        [DispId(0)]
        ICertificates Certificates { [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
