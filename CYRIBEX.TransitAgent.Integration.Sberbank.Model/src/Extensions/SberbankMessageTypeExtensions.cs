/*
 * Maps SberbankMessageType values to the system's document type and document category. It also
 * flags five response types, CryptoInfosResponse among them, as imported in the module. The three
 * methods are independent and can each be called on its own. GetDocumentType throws for any type
 * it does not map, including those five.
 */
using System;
using System.Linq;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Extensions;

public static class SberbankMessageTypeExtensions
{
    private static readonly SberbankMessageType[] ImportInModuleTypes = new[]
    {
        SberbankMessageType.CryptoInfosResponse,
        SberbankMessageType.ContractInfosResponse,
        SberbankMessageType.DictionaryResponse,
        SberbankMessageType.RequestInfosResponse,
        SberbankMessageType.CreditContractInfosResponse
    };

    public static bool IsImportInModule(this SberbankMessageType type)
    {
        return ImportInModuleTypes.Contains(type);
    }

    /// <summary>
    /// Both letter responses map to LetterFromBank. Any type not listed, such as
    /// DictionaryResponse, throws NotImplementedException with the type's name in the message.
    /// </summary>
    public static DocumentType GetDocumentType(this SberbankMessageType type) => type switch
    {
        SberbankMessageType.StatusResponse => DocumentType.BankStatementRequest,
        SberbankMessageType.StatementResponse => DocumentType.Statement,
        SberbankMessageType.UploadResponse => DocumentType.AttachmentTransit,
        SberbankMessageType.LetterFromBankResponse => DocumentType.LetterFromBank,
        SberbankMessageType.CurrencyControlLetterFromBankResponse => DocumentType.LetterFromBank,
        SberbankMessageType.PayrollResponse => DocumentType.ResultOfDistributingPaymentOrder,
        SberbankMessageType.NoticesResponse => DocumentType.Notice,
        SberbankMessageType.CurrencyContractResponse => DocumentType.CurrencyContract,
        SberbankMessageType.EmployeeAccountResponse => DocumentType.EmployeeRegister,
        SberbankMessageType.CurrencyContractRequestResponse => DocumentType.CurrencyContractRequest,
        _ => throw new NotImplementedException($"Not found document type equals with message type: \"{type}\"")
    };

    /// <summary>
    /// Only StatementResponse and LetterFromBankResponse get their own category.
    /// CurrencyControlLetterFromBankResponse shares LetterFromBank as its document type yet falls
    /// to Common here.
    /// </summary>
    public static DocumentCategory GetDocumentCategory(this SberbankMessageType type) => type switch
    {
        SberbankMessageType.StatementResponse => DocumentCategory.BankStatement,
        SberbankMessageType.LetterFromBankResponse => DocumentCategory.LetterFromBank,
        _ => DocumentCategory.Common,
    };
}
