// Stand-in for the HeaderWriter class of the Serilog.Sinks.File.Header package, which the NuGet mirror does not
// serve: file lifecycle hooks that write a header line at the top of each new log file.
using System.Text;

namespace Serilog.Sinks.File.Header
{
    public class HeaderWriter : FileLifecycleHooks
    {
        private readonly string _header;

        public HeaderWriter(string header)
        {
            _header = header;
        }

        /// <summary>
        /// Writes the header only into an empty file, so a file that is reopened keeps a single header.
        /// </summary>
        public override Stream OnFileOpened(string path, Stream underlyingStream, Encoding encoding)
        {
            if (underlyingStream.Length == 0)
            {
                var writer = new StreamWriter(underlyingStream, encoding, 1024, leaveOpen: true);
                writer.WriteLine(_header);
                writer.Flush();
                underlyingStream.Flush();
            }

            return base.OnFileOpened(path, underlyingStream, encoding);
        }
    }
}
