/*
 * Upload, attach and sign states plus error kinds; declaration order fixes the values, from
 * UNKNOWN_STATUS at 0 to ANTIVIRUS_ERROR at 14.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

public enum UploadBankStatus
{
  UNKNOWN_STATUS,
  UPLOADING,
  ATTACHING,
  UPLOADED,
  ATTACH_FINISHED,
  UPLOAD_ERROR,
  ATTACH_ERROR,
  SIGN_ERROR,
  SIGNING,
  PARTIALLY_UPLOADED,
  SIGNED,
  MAX_SIZE_ERROR,
  FILE_EXTENSION_ERROR,
  FILE_TYPE_ERROR,
  ANTIVIRUS_ERROR
}
