/*
 * One file in an upload request document, with a numeric Id, file name, task type and subtype, and
 * its digest signature.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload;

public sealed class UploadFile
{
    public int Id { get; set; }

    public string FileName { get; set; }

    public UploadType TaskType { get; set; }

    public UploadSubType SubType { get; set; }

    public DigestSignature DigestSignature { get; set; }
}
