/*
 * Declares a COM interface over CAPICOM's signed-data interface that redeclares the default
 * Content property as a BSTR string; warning 108 is disabled because this hides the inherited
 * member.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("3CE3D3E5-0815-4CCE-BAA6-F058A0EFF643")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Content")]
public interface ICPSignedData : CAPICOM.ISignedData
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
