/*
 * Groups upload files under one parent document number.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload;

public sealed class UploadRequestDocument
{
    public string ParentDocumentNumber { get; set; }

    public IEnumerable<UploadFile> UploadFiles { get; set; }
}
