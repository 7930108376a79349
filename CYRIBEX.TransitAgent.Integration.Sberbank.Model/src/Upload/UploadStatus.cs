/*
 * Upload statuses under one parent document number.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload;

public class UploadStatus
{
    public string ParentDocumentNumber { get; set; }

    public List<Upload> Uploads { get; set; }
}

/// <summary>
/// Per-file entry; Status is a plain string here, while UploadStatusResponse uses the
/// UploadBankStatus enum.
/// </summary>
public class Upload
{
    public int Id { get; set; }

    public string Status { get; set; }

    public string BankComment { get; set; }

    public string Url { get; set; }

    public string FileId { get; set; }
}
