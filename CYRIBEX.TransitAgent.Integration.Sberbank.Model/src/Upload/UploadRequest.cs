/*
 * Upload request header: type, subtype and a digest signature; the subtype can be derived with
 * DocumentTypeExtensions.GetSubType.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload;

public sealed class UploadRequest
{
    public UploadType Type { get; set; }
    
    public UploadSubType SubType { get; set; }
    
    public DigestSignature DigestSignature { get; set; }
}
