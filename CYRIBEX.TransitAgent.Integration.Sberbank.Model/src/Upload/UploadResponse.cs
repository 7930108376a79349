/*
 * Upload result with file id, URL, and an error code and message, all as strings.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload;

public sealed class UploadResponse
{
    public string FileId { get; set; }
    
    public string Url { get; set; }
    
    public string ErrorCode { get; set; }
    
    public string ErrorMessage { get; set; }
}
