/*
 * Byte-array helpers: one strips a leading UTF-8 byte order mark, the other parses the bytes as an
 * XML document.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Common.Extensions;

public static class BytesExtensions
{
    public static byte[] ClearUtf8Preamble(this byte[] source)
    {
        var preamble = Encoding.UTF8.GetPreamble();
        // The length check is strict, so a blob that is only the three-byte mark is returned
        // unchanged. A five-byte blob that starts with the mark becomes two bytes.
        return source.Length > preamble.Length
               && source[..preamble.Length].SequenceEqual(preamble)
            ? source[preamble.Length..]
            : source;
    }

    public static XDocument LoadXml(this byte[] blob, LoadOptions loadOptions = LoadOptions.None)
    {
        using var memoryStream = new MemoryStream(blob);

        return XDocument.Load(memoryStream, loadOptions);
    }
}
