namespace CYRIBEX.TransitAgent.Adapter.Models
{
    /// <summary>
    /// A file as a name and its bytes.
    /// </summary>
    public class SimpleFile
    {
        public string FileName { get; set; } = string.Empty;
        public byte[] Blob { get; set; } = Array.Empty<byte>();
    }
}
