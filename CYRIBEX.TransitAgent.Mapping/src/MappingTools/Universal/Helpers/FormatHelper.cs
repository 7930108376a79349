/*
 * Maps a file name to a MappingDocumentFormat by its extension, compared case-insensitively; note
 * that .txt selects the OneC format.
 */
using System;
using System.IO;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Helpers;

public static class FormatHelper
{
    public static MappingDocumentFormat GetDocumentSourceFormat(string fileName)
    {
        // Any other extension, including none, throws NotImplementedException, so callers must
        // pass a supported name.
        return Path.GetExtension(fileName).ToLower() switch
        {
            ".txt" => MappingDocumentFormat.OneC,
            ".xml" => MappingDocumentFormat.Xml,
            ".json" => MappingDocumentFormat.Json,
            ".xls" => MappingDocumentFormat.Xls,
            ".xlsx" => MappingDocumentFormat.Xlsx,
            _ => throw new NotImplementedException()
        };
    }
}
