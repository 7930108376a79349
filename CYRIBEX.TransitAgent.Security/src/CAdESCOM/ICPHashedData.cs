/*
 * Declares the COM hashing interface over CAPICOM's: Algorithm selects the hash, Hash takes the
 * input as a BSTR string, and Value, the read-only default member, returns the result as a string.
 * Member order fixes the vtable layout.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CAdESCOM;

[Guid("5A64116E-B059-4554-9709-B3D08CE80226")]
[TypeIdentifier]
[ComImport]
[DefaultMember("Value")]
public interface ICPHashedData : CAPICOM.IHashedData
{
    [DispId(0)]
    string Value
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0)]
        get;
    }

    [DispId(1)]
    CAPICOM.CAPICOM_HASH_ALGORITHM Algorithm
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [param: In]
        set;
    }

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    void Hash([In] [MarshalAs(UnmanagedType.BStr)] string newVal);

    /// <summary>
    /// DispId 256 places this property outside the base numbering; it sets the encoding type
    /// applied to the data string given to Hash.
    /// </summary>
    [DispId(256)]
    CADESCOM_CONTENT_ENCODING_TYPE DataEncoding
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(256)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(256)]
        [param: In]
        set;
    }
}
