/*
 * Maps a shared DocumentType, plus a bank letter kind for letters, to the upload subtype sent to
 * the bank.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Upload.Helpers;

public static class DocumentTypeExtensions
{
    public static UploadSubType GetSubType(this DocumentType documentType, BankLetterType? bankLetterType)
    {
        // A BankLetter with a null letter kind, or a kind other than None and CurrencyControl,
        // falls through to the default arm and throws NotImplementedException, as does every
        // unlisted DocumentType; for the other listed document types bankLetterType is ignored.
        return documentType switch
        {
            DocumentType.BankLetter when bankLetterType == BankLetterType.None => UploadSubType.GenericLetterToBank,
            DocumentType.BankLetter when bankLetterType == BankLetterType.CurrencyControl => UploadSubType.CCMessageToBank,
            DocumentType.BankMessageLegalInq => UploadSubType.ConfDocInq_138I,
            DocumentType.CurrencyOperations => UploadSubType.CurrencyOperationDetails,
            DocumentType.InternalControlList => UploadSubType.InternalControlStatement,
            _ => throw new NotImplementedException($"Faild to get \"{nameof(UploadSubType)}\" by \"{documentType}\"")
        };
    }
}
