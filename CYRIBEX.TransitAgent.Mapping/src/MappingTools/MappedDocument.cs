/*
 * Writes a mapped document as a 1C exchange file: a fixed first line, the header strings, the
 * checking-account strings, the payment sections in order, then the closing marker. Each section's
 * strings are joined in parallel, and the stream is rewound so the caller can read the result at
 * once.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    public class MappedDocument
    {
        public IEnumerable<string> Header;
        public IEnumerable<string> CheckingAccountGroup;
        public IEnumerable<IEnumerable<string>> Sections;

        /// <summary>
        /// Formation of string collection of 1C format document
        /// </summary>
        public void Form1CDocument(Stream outputStream, bool appendNewLineAtTheEnd, Encoding encoding)
        {
            // The writer is flushed, not disposed, so outputStream stays open for the caller.
            var outputStreamWriter = new StreamWriter(outputStream, encoding);
            outputStreamWriter.WriteLine("1CClientBankExchange");

            foreach (var header in Header)
            {
                outputStreamWriter.Write(header);
                outputStreamWriter.Flush();
            }

            foreach (var checkingAccount in CheckingAccountGroup)
            {
                outputStreamWriter.Write(checkingAccount);
                outputStreamWriter.Flush();
            }

            // Sections are finished in parallel, each into its own place, so they are written in the
            // input order.
            var stringifiedSections = new string[Sections.Count()];
            Parallel.ForEach(
                Sections,
                (section, _, index) =>
                {
                    var result = new StringBuilder();
                    foreach (var item in section)
                    {
                        result.Append(item);
                    }
                    // The index comes from Parallel.ForEach and matches Sections' order, so each
                    // slot gets its own section and no locking is needed.
                    stringifiedSections[index] = result.ToString();
                });

            foreach (var section in stringifiedSections)
            {
                outputStreamWriter.Write(section);
                outputStreamWriter.Flush();
            }
            // End-of-file marker of the 1C format, written after every section.
            outputStreamWriter.Write("КонецФайла");

            if (appendNewLineAtTheEnd)
                outputStreamWriter.WriteLine();

            outputStreamWriter.Flush();
            // Rewinding lets the caller read the file from its first byte without seeking.
            outputStream.Seek(0, SeekOrigin.Begin);
        }
    }
}
