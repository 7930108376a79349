/*
 * Kinds of adapter message; SberbankExchangeMessage defaults to UnknownType, which is 0. Some
 * numbers are pinned, which leaves 24, 29 to 31, and 38 and 39 unused.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

public enum SberbankMessageType
{
  UnknownType,
  
  StatusRequest,
  StatusResponse,
  PaymentRequest,
  StatementRequest,
  StatementResponse,
  GenericLetterRequest,
  AuthCodeRequest,
  AuthCodeResponse,
  CryptoInfosRequest,
  CryptoInfosResponse,
  DictionaryRequest,
  DictionaryResponse,
  UploadRequest,
  UploadResponse,
  UploadStatusRequest,
  UploadStatusResponse,
  LetterFromBankRequest,
  LetterFromBankResponse,
  AccountInfosRequest,
  AccountInfosResponse,
  PayrollRequest,
  PayrollResultRequest,
  PayrollResponse,
  /// <summary>
  /// Pinned at 25, so 24 is skipped; later members count on from here, making
  /// CurrencyPaymentRequest 26 and SpdRequest 28.
  /// </summary>
  NoticesResponse = 25,
  CurrencyPaymentRequest,
  SvoRequest,
  SpdRequest,
  /// <summary>
  /// Jumps to 32; this run ends with RequestInfosResponse at 37.
  /// </summary>
  CurrencyContractRequest = 32,
  CurrencyContractResponse,
  ContractInfosRequest,
  ContractInfosResponse,
  RequestInfosRequest,
  RequestInfosResponse,
  /// <summary>
  /// Jumps to 40; this run continues to CreditContractInfosResponse at 51.
  /// </summary>
  CreateCertificateRequest = 40,
  CurrencyControlLetterToBank,
  CurrencyControlLetterFromBankRequest,
  CurrencyControlLetterFromBankResponse,
  EmployeeAccountRequest,
  EmployeeAccountResultRequest,
  EmployeeAccountResponse,
  GetAdapterUsersResponse,
  CurrencyContractRequestRequest,
  CurrencyContractRequestResponse,
  CreditContractInfosRequest,
  CreditContractInfosResponse
}
