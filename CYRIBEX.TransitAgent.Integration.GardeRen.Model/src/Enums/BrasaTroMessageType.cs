/*
 * Lists message kinds and import strategies as one plain enum whose integer codes run from 0 to 54
 * with no gaps or repeats. Fixed numbers keep each member's code stable if members are reordered.
 */
namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

public enum BrasaTroMessageType
{
    /// <summary>
    /// Zero is the enum's default value, so a field that is never set reads as UnknownType.
    /// </summary>
    UnknownType = 0,
    AuthRequest = 1,
    AuthResponse = 2,
    StatusRequest = 3,
    StatusResponse = 4,
    GetAdapterUsersResponse = 5,
    PayrollRequest = 6,
    PayrollPaymentRequest = 7,
    PaymentRequest = 8,
    StatementRequest = 9,
    StatementResponse = 10,
    UploadRequest = 11,
    UploadResponse = 12,
    CurrencyContractRequest = 13,
    CurrencyContractResponse = 14,
    CurrencyContractAmendentRequest = 15,
    CurrencyContractAmendentResponse = 16,
    CurrencyContractCloseRequest = 17,
    CurrencyContractCloseResponse = 18,
    PaymentRegistryRequest = 19,
    CurrencyPaymentRequest = 20,
    CurrencyPaymentResponse = 21,
    SpdRequest = 22,
    SpdResponse = 23,
    RstsPaymentRequest = 24,
    RstsPaymentResponse = 25,
    SvoRequest = 26,
    SvoResponse = 27,
    SvoStatusResponse = 28,
    OrganizationAccountsRequest = 29,
    IncomingBankLettersRequest = 30,
    IncomingBankLettersResponse = 31,
    OutgoingBankLetterRequest = 32,
    BankLetterStatus = 33,
    SpdCorrectionRequest = 34,
    SpdCorrectionResponse = 35,
    CheckAccountExistRequest = 36,
    /// <summary>
    /// Import-strategy members share this number space with the message kinds, so a single value
    /// can hold either.
    /// </summary>
    PaymentImportStrategy = 37,
    PaymentRegistryImportStrategy = 38,
    PayrollImportStrategy = 39,
    PayrollPaymentImportStrategy = 40,
    /// <summary>
    /// Prefixed members have codes of their own, so BrasaTro_SpdRequest (41) never compares equal
    /// to SpdRequest (22).
    /// </summary>
    BrasaTro_SpdRequest = 41,
    BrasaTro_SpdResponse = 42,
    BrasaTro_RstsPaymentRequest = 43,
    BrasaTro_RstsPaymentResponse = 44,
    BrasaTro_SvoRequest = 45,
    BrasaTro_SvoResponse = 46,
    BrasaTro_SpdCorrectionRequest = 47,
    BrasaTro_SpdCorrectionResponse = 48,
    BrasaTro_CurrencyContractAmendmentRequest = 49,
    BrasaTro_CurrencyContractCloseRequest = 50,
    /// <summary>
    /// Status, BrasaTroStatus and CommonStatus are separate codes (51, 52, 53), so they are never
    /// interchangeable.
    /// </summary>
    Status = 51,
    BrasaTroStatus = 52,
    CommonStatus = 53,
    Payment = 54
}
