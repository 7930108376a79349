/*
 * Splits UploadBankStatus values into success and error in the same way as the Enums.Extensions
 * class of this name. Here the lists are static readonly fields, built once when the class is
 * first used. A status found in neither list returns false from both methods.
 */
using System.Linq;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Extensions;

public static class UploadBankStatusExtensions
{
    private static readonly UploadBankStatus[] SuccessStatuses = new[]
    {
        UploadBankStatus.UPLOADED,
        UploadBankStatus.ATTACHING,
        UploadBankStatus.ATTACH_FINISHED,
        UploadBankStatus.SIGNED
    };

    /// <summary>
    /// Holds seven error statuses. None of them appears in the success list, so no status returns
    /// true from both methods.
    /// </summary>
    private static readonly UploadBankStatus[] ErrorUploadStatuses = new[]
    {
        UploadBankStatus.UPLOAD_ERROR,
        UploadBankStatus.ATTACH_ERROR,
        UploadBankStatus.SIGN_ERROR,
        UploadBankStatus.MAX_SIZE_ERROR,
        UploadBankStatus.FILE_EXTENSION_ERROR,
        UploadBankStatus.FILE_TYPE_ERROR,
        UploadBankStatus.ANTIVIRUS_ERROR
    };

    public static bool IsSuccessStatus(this UploadBankStatus status)
    {
        return SuccessStatuses.Contains(status);
    }

    public static bool IsErrorStatus(this UploadBankStatus status)
    {
        return ErrorUploadStatuses.Contains(status);
    }
}
