/*
 * Certificate collection interface with Count, an indexer that returns each element as a
 * VARIANT-marshalled object, and a Find that filters by a find type and criteria.
 */
namespace CAPICOM
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("7B57C04B-1786-4B30-A7B6-36235CD58A14")]
    public interface ICertificates2 : ICertificates
    {
        [DispId(0)]
        object this[[In] int Index] { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.Struct)] get; }
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] get; }
        void ReservedSlot1();
        /// <summary>
        /// varCriteria is marshalled as a VARIANT and is 0 when omitted; bFindValidOnly defaults to
        /// false, and the matches come back as another Certificates collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Certificates Find([In] CAPICOM_CERTIFICATE_FIND_TYPE FindType, [MarshalAs(UnmanagedType.Struct), DefaultParameterValue(0), Optional, In] object varCriteria, [In] bool bFindValidOnly = false);
    }
}
