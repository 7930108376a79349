/*
 * Third store interface that adds Open and Close after the redeclared Certificates property. Open
 * takes a location, a store name and an open mode from the CAPICOM enums. Close keeps its vtable
 * position only while the eight ReservedSlot methods stay before it.
 */
namespace CAPICOM
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("F701F8EC-31C7-48FB-B621-5DE417C3A607"), DefaultMember("Certificates")]
    public interface IStore3 : IStore2
    {
        [DispId(0)]
        ICertificates Certificates { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Called with no arguments, Open uses the current-user location (2), the store named My
        /// and read-only mode (0).
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Open([In] CAPICOM_STORE_LOCATION StoreLocation = CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE, [In, MarshalAs(UnmanagedType.BStr)] string StoreName = "My", [In] CAPICOM_STORE_OPEN_MODE OpenMode = CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_READ_ONLY);
        void ReservedSlot1();
        void ReservedSlot2();
        void ReservedSlot3();
        void ReservedSlot4();
        void ReservedSlot5();
        void ReservedSlot6();
        void ReservedSlot7();
        void ReservedSlot8();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        void Close();
    }
}
