/*
 * Status of one upload, typed as the UploadBankStatus enum, with the bank comment, URL and file
 * id.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload;

public sealed class UploadStatusResponse
{
    public UploadBankStatus Status { get; set; }

    public string BankComment { get; set; }

    public string Url { get; set; }

    public string FileId { get; set; }
}
