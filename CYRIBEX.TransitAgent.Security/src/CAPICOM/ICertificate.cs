/*
 * Declares the start of the COM certificate interface, with ReservedSlot1 first, so SerialNumber,
 * read as a BSTR string, lands in the second slot of its own methods.
 */
namespace CAPICOM
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("0BBA0B86-766C-4755-A443-243FF2BD8D29")]
    public interface ICertificate
    {
        void ReservedSlot1();
        [DispId(2)]
        string SerialNumber { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
