/*
 * Extends the certificate interface with subject, issuer, validity dates, thumbprint, a
 * private-key check, key usage, export and the public key. In a ComImport interface the
 * declaration order fixes each member's vtable position. The ReservedSlot methods therefore keep
 * every later member on its entry, and removing or reordering any of them would send calls to a
 * different native method. Strings come back as BSTRs marshalled to .NET strings.
 */
namespace CAPICOM
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("6FE450DC-AD32-48D4-A366-01EE7E0B1374"), TypeIdentifier]
    public interface ICertificate2 : ICertificate
    {
        /// <summary>
        /// The base interface's members are declared again because an imported COM interface must
        /// list inherited methods itself for its vtable to be laid out from the start.
        /// </summary>
        void ReservedSlot1();
        [DispId(2)]
        string SerialNumber { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(3)]
        string SubjectName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(4)]
        string IssuerName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(5)]
        DateTime ValidFromDate { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] get; }
        [DispId(6)]
        DateTime ValidToDate { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)] get; }
        [DispId(7)]
        string Thumbprint { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        bool HasPrivateKey();
        void ReservedSlot2();
        void ReservedSlot3();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        [return: MarshalAs(UnmanagedType.Interface)]
        KeyUsage KeyUsage();
        void ReservedSlot4();
        void ReservedSlot5();
        /// <summary>
        /// Called without an argument, Export uses base64 (value 0) and returns the encoded
        /// certificate as a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Export([In] CAPICOM_ENCODING_TYPE EncodingType = CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);
        void ReservedSlot6();
        void ReservedSlot7();
        void ReservedSlot8();
        void ReservedSlot9();
        void ReservedSlot10();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(21)]
        [return: MarshalAs(UnmanagedType.Interface)]
        PublicKey PublicKey();
    }
}
