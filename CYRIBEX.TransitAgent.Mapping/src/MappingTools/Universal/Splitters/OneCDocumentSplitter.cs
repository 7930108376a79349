using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters;

/// <summary>
/// Splits a 1CClientBankExchange file into its documents: the "key=value" lines outside the
/// СекцияДокумент ... КонецДокумента blocks form the header shared by all documents, the lines of
/// each block (the СекцияДокумент line included) form the body of one document.
/// </summary>
internal class OneCDocumentSplitter : IDocumentSplitter
{
    private const string DOCUMENT_START = "СекцияДокумент";
    private const string DOCUMENT_END = "КонецДокумента";

    public IEnumerable<IDocumentReader> Split(Stream source, Encoding encoding)
    {
        var header = new Dictionary<string, string>();
        var documents = new List<IDocumentReader>();
        Dictionary<string, string>? body = null;

        using var reader = new StreamReader(source, encoding);
        while (reader.ReadLine() is { } line)
        {
            if (line.Trim() == DOCUMENT_END)
            {
                if (body != null)
                    documents.Add(new OneCDocumentReader(header, body));
                body = null;
                continue;
            }

            int separatorIndex = line.IndexOf('=');
            if (separatorIndex <= 0)
                continue;

            string key = line.Substring(0, separatorIndex).Trim();
            if (key == DOCUMENT_START)
                body = new Dictionary<string, string>();

            (body ?? header)[key] = line.Substring(separatorIndex + 1);
        }

        return documents;
    }
}
