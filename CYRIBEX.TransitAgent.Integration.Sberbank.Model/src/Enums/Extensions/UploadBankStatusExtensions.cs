/*
 * Sorts an UploadBankStatus into success or error by checking membership in two fixed lists. No
 * status appears in both lists, and a status found in neither list makes both methods return
 * false. A class with the same name and the same lists, held in static fields instead, sits in the
 * Extensions namespace.
 */
using System.Linq;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums.Extensions;

public static class UploadBankStatusExtensions
{
    /// <summary>
    /// Each get builds a new array, so every call allocates one before the linear search.
    /// </summary>
    private static UploadBankStatus[] SuccessStatuses
    {
        get
        {
            return new[]
            {
                UploadBankStatus.UPLOADED,
                UploadBankStatus.ATTACHING,
                UploadBankStatus.ATTACH_FINISHED,
                UploadBankStatus.SIGNED
            };
        }
    }

    private static UploadBankStatus[] ErrorUploadStatuses
    {
        get
        {
            return new[]
            {
                UploadBankStatus.UPLOAD_ERROR,
                UploadBankStatus.ATTACH_ERROR,
                UploadBankStatus.SIGN_ERROR,
                UploadBankStatus.MAX_SIZE_ERROR,
                UploadBankStatus.FILE_EXTENSION_ERROR,
                UploadBankStatus.FILE_TYPE_ERROR,
                UploadBankStatus.ANTIVIRUS_ERROR 
            };
        }
    }

    /// <summary>
    /// Any status outside the four entries above returns false here, even if IsErrorStatus also
    /// returns false for it.
    /// </summary>
    public static bool IsSuccessStatus(this UploadBankStatus status)
    {
        return SuccessStatuses.Contains(status);
    }

    public static bool IsErrorStatus(this UploadBankStatus status)
    {
        return ErrorUploadStatuses.Contains(status);
    }
}
