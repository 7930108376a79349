/*
 * Broad upload category; the implicit values are DOC 0, DICT 1 and FILE 2.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Enums;

public enum UploadType
{
  DOC,
  DICT,
  FILE
}
