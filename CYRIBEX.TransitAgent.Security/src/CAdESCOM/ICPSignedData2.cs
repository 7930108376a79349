/*
 * Adds the next version of the signed-data interface under its own GUID and again redeclares
 * Content at DispId 0, so the default member resolves on this type as well.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("7CEE3429-9E4F-44F4-B640-BB902786C811")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Content")]
public interface ICPSignedData2 : ICPSignedData
{
    [DispId(0)]
    string Content
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [param: In]
        [param: MarshalAs(UnmanagedType.BStr)]
        set;
    }
}
