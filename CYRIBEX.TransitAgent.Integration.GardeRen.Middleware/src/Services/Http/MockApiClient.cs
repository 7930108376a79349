/*
 * Stands in for the bank HTTP client by returning fixed, serialized response bodies without
 * sending any request. Each public method picks a reply by checking whether the request path
 * contains a known endpoint fragment, in the order the switch arms are written. Paths it does not
 * know raise an HTTP-style error, and two methods throw NotSupportedException outright. Status
 * replies copy the document number from the given RequestMessageEntity, and submit replies copy an
 * identifier from the posted body, so callers get back the ids they supplied. A static counter is
 * shared by both GET methods and every instance, and it decides when statement paging stops.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Common;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Model;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.CurrencyContract;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.CurrencyPayment;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Payment;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Rsts;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Spd;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Statements;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Svo;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Upload;
using CYRIBEX.TransitAgent.Security.HttpMessageSignature;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;

/// <summary>
/// Implements IApiClient with canned data. The path, body and entity are the only inputs that
/// affect a reply; tokens, credential ids, args, headers, sign fields and cancellation tokens are
/// accepted and ignored.
/// </summary>
public class MockApiClient : IApiClient
{
    /// <summary>
    /// Static, so it is shared by all instances and by both GET methods for the life of the
    /// process. Nothing resets it, so every later statement page comes back without a cursor.
    /// </summary>
    private static int OPERATIONS_COUNT;
    private static int OPERATIONS_CONTRACT_COUNT;
    private static int OPERATIONS_SVO_COUNT;
    private static int OPERATIONS_SPD_COUNT;
    private static int OPERATIONS_RSTS_COUNT;
    private static int OPERATIONS_CURRENCY_PAYMENT_COUNT;
    private static int PAYMENT_REGISTRY_COUNT;

    /// <summary>
    /// Plain GET replies for payroll, statements, currency status checks and bank accounts. Because
    /// the method is async, an unknown path still returns a Task, and that Task faults with the
    /// HttpResponseException rather than throwing at the call site.
    /// </summary>
    public async Task<byte[]> GetWithAccessTokenAsync(string path, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object>? args = null, CancellationToken cancellationToken = default)
    {
        // Incremented before the switch runs, so the first statement request sees 1. Calls to
        // SecuredGetWithAccessTokenAsync also move this count toward the cutoff that ends
        // statement paging.
        OPERATIONS_COUNT++;
        // Arms are tested top to bottom with Contains, so "/create-submit/result" must stay above
        // the broader "/api/v1/salary/payment-registry" arm, which would otherwise also match it
        // and return the registry body. Keep a more specific fragment above any fragment it
        // contains.
        return path switch
        {
            _ when path.Contains("/api/v1/salary/payment-registry/create-submit/result") => new PayrollStatusResponse
            {
                PaymentRegistryId = 1,
                Status = BankStatus.COMPLETED,
                Error = null,
                PaymentErrors = null
            }.ToBlob(),
            _ when path.Contains("/api/v1/salary/payment-registry") => new PayrollPaymentStatusResponse
            {
                CompanyAccountNumber = "40506000000000000900",
                LoadDate = DateTime.Now,
                PaymentsCount = 3,
                Status = BankStatus.EXECUTED,
                TotalSum = 300,
                Payments = new List<PayrollPayment>
                {
                    new()
                    {
                        // The three payments of 100 each make up PaymentsCount 3 and TotalSum 300
                        // in the enclosing response. Adding or changing a payment means updating
                        // those totals by hand. Dates here use local DateTime.Now, while the
                        // statement reply uses UTC.
                        AccountNumber = "40700000000000000001",
                        Number = 1,
                        PaymentPurpose = "Зарплата",
                        Sum = 100,
                        PeriodStart = DateTime.Now,
                        PeriodEnd = DateTime.Now,
                        Status = PayrollEmployeeStatus.UNSIGNED,
                        EmployeeInfo = new PayrollEmployeeInfoResponse
                        {
                            EmployeeId = 1,
                            FirstName = "Иван",
                            LastName = "Иванов",
                            MiddleName = "Иванович"
                        }
                    },
                    new()
                    {
                        AccountNumber = "40700000000000000002",
                        Number = 2,
                        PaymentPurpose = "Зарплата",
                        Sum = 100,
                        PeriodStart = DateTime.Now,
                        PeriodEnd = DateTime.Now,
                        Status = PayrollEmployeeStatus.UNSIGNED,
                        EmployeeInfo = new PayrollEmployeeInfoResponse
                        {
                            EmployeeId = 2,
                            FirstName = "Петр",
                            LastName = "Петров",
                            MiddleName = "Петрович"
                        }
                    },
                    new()
                    {
                        AccountNumber = "40700000000000000003",
                        Number = 3,
                        PaymentPurpose = "Зарплата",
                        Sum = 100,
                        PeriodStart = DateTime.Now,
                        PeriodEnd = DateTime.Now,
                        Status = PayrollEmployeeStatus.UNSIGNED,
                        EmployeeInfo = new PayrollEmployeeInfoResponse
                        {
                            EmployeeId = 3,
                            FirstName = "Сергей",
                            LastName = "Сергеев",
                            MiddleName = "Сергеевич"
                        }
                    }
                }
            }.ToBlob(),
            _ when path.Contains("/api/v1/statement") => new StatementResponse
            {
                Balances = new Balances
                {
                    BalanceBegin = 100,
                    BalanceEnd = 200,
                    BalancesDetails = new List<BalanceDetail>
                    {
                        new()
                        {
                            // The single detail row repeats the top-level figures: begin 100, end
                            // 200, credit and debit 100, one operation. This keeps the per-day
                            // breakdown consistent with the totals.
                            BalanceBegin = 100,
                            BalanceEnd = 200,
                            Credit = 100,
                            CreditAuthorizations = 100,
                            Date = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                            Debit = 100,
                            DebitAuthorizations = 100,
                            OperationsCount = 1
                        }
                    },
                    Credit = 100,
                    Debit = 100,
                    CreditAuthorizations = 100,
                    DebitAuthorizations = 100,
                    OperationsCount = 1
                },
                Operations = new List<Operation>
                {
                    new()
                    {
                        // OperationDate is set one month before now and the other dates to now.
                        // All of them are built from UtcNow with a trailing Z, so each string is a
                        // UTC timestamp with milliseconds.
                        OperationDate = DateTime.UtcNow.AddMonths(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        OperationId = "64be58f9-c7fc-0027-96ba-763ec56a2317",
                        OperationStatus = "Authorization",
                        AccountNumber = "40702810510000710417",
                        Bic = "044525974",
                        TypeOfOperation = "Credit",
                        Category = "fee",
                        TrxnPostDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        AuthorizationDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        DrawDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        ChargeDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        DocDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                        DocumentNumber = "175926",
                        PayVo = "payment-order",
                        Vo = "17",
                        Priority = 5,
                        OperationAmount = 100,
                        OperationCurrencyDigitalCode = "643",
                        AccountAmount = 100,
                        AccountCurrencyDigitalCode = "643",
                        RubleAmount = 100,
                        Description = "Перевод собственных средств на счет. НДС не облагается",
                        PayPurpose = "Оплата услуг по договору 17369058. НДС не облагается",
                        Payer = new Payer
                        {
                            Acct = "40702810510000710417",
                            Name = "ИП Лебедев Олег Викторович",
                            Inn = "17499237465",
                            Kpp = "0",
                            BicRu = "044525974",
                            BicSwift = "CHASUS33",
                            BankName = "АО «ТБанк»",
                            CorAcct = "30102810945250000974"
                        },
                        Receiver = new Receiver
                        {
                            Acct = "40702810510000710417",
                            Name = "ИП Лебедев Олег Викторович",
                            Inn = "17499237465",
                            Kpp = "0",
                            BicRu = "044525974",
                            BicSwift = "CHASUS33",
                            BankName = "АО «ТБанк»",
                            CorAcct = "30102810945250000974"
                        },
                        CounterParty = new CounterParty
                        {
                            Account = "40702810510000710417",
                            Name = "Межрайонная ИФНС России № 17 по Воронежской области",
                            Inn = "366109554501",
                            Kpp = "0",
                            BankBic = "044525974",
                            BankSwiftCode = "CHASUS33",
                            BankName = "АО «ТБанк»",
                            CorrAccount = "30002340500001234056"
                        },
                        CardNumber = "5534*****6400",
                        Ucid = 1053539419,
                        Mcc = "0010",
                        Merch = new Merch
                        {
                            Address = "13 VOLODARSKOGO STR",
                            City = "MOSCOW",
                            Index = "183038",
                            Country = "RUS",
                            Name = "Tinkoff.cc_trans"
                        },
                        AuthCode = "643",
                        Rrn = "8408475",
                        AcquirerId = "17495726",
                        Tax = new Tax
                        {
                            Kbk = "18210302101081013260",
                            Oktmo = "40519000",
                            PayerStatus = "09",
                            Evidence = "ТП",
                            Period = "ГД.00.2021",
                            NalType = "0",
                            DocNumber = "0",
                            DocDate = "0",
                            Uin = "0",
                            ThirdPartyInn = "366109554501",
                            ThirdPartyKpp = "0"
                        }
                    }
                },
                NextCursor =  OPERATIONS_COUNT < 3 ? "0plHq1GMtZTd39VywSrQ5C1an0tj0Q4Lo91ZPul5i0Y=" : null
            }.ToBlob(),
            _ when path.Contains("/api/v2/currency/contracts/applications/openapi/status") => GetCurrencyContractStatus(requestEntity),
            _ when path.Contains("/api/v2/currency/openapi/payment/status") => GetCurrencyPaymentStatus(requestEntity),
            _ when path.Contains("/api/v1/currency/order/status") => GetRstsPaymentStatus(requestEntity),
            _ when path.Contains("/api/v2/openapi/reference/status") => GetSpdPaymentStatus(requestEntity),
            _ when path.Contains("/api/v1/currency/foreign-exchange-transaction/status") => GetSvoPaymentStatus(requestEntity),
            _ when path.Contains("/api/v3/bank-accounts") => new[]
            {
                new Account
                {
                    // The accounts endpoint returns an array holding a single account, so callers
                    // reading it get a collection of one.
                    AccountNumber = "40702845901300114735",
                    BankBic = "040507868"
                }
            }.ToBlob(),
            _ => throw new HttpResponseException(
                    "Error",
                    System.Net.HttpStatusCode.BadRequest,
                    new System.Net.Http.StringContent("Error message")
                )
        };
    }

    /// <summary>
    /// Foreign-exchange transaction status: always SUBMITTED, with DocumentId taken from the
    /// entity's DocumentNumber so the caller can match the reply to its own record.
    /// </summary>
    private byte[] GetSvoPaymentStatus(RequestMessageEntity requestEntity)
    {
        return new SvoStatusResponse
        {
            Status = BankStatus.SUBMITTED,
            DocumentId = requestEntity.DocumentNumber
        }.ToBlob();
    }

    /// <summary>
    /// Reference status always reports PROCESSING, unlike the other status helpers. A caller that
    /// polls until a final state will therefore never get one from this endpoint.
    /// </summary>
    private byte[] GetSpdPaymentStatus(RequestMessageEntity requestEntity)
    {
        return new SpdStatusResponse
        {
            Status = BankStatus.PROCESSING,
            DocumentId = requestEntity.DocumentNumber
        }.ToBlob();
    }

    /// <summary>
    /// Currency order status is always SUBMITTED, with the entity's DocumentNumber echoed back as
    /// DocumentId.
    /// </summary>
    private byte[] GetRstsPaymentStatus(RequestMessageEntity requestEntity)
    {
        return new RstsPaymentStatusResponse
        {
            Status = BankStatus.SUBMITTED,
            DocumentId = requestEntity.DocumentNumber
        }.ToBlob();
    }

    /// <summary>
    /// Contract application status carries the echoed number in OpenApiApplicationId rather than
    /// DocumentId, which follows the shape of CurrencyContractStatusResponse.
    /// </summary>
    private byte[] GetCurrencyContractStatus(RequestMessageEntity requestEntity)
    {
        return new CurrencyContractStatusResponse
        {
            Status = BankStatus.SUBMITTED,
            OpenApiApplicationId = requestEntity.DocumentNumber
        }.ToBlob();
    }

    /// <summary>
    /// Currency payment status always returns ACCEPTED, with the entity's DocumentNumber as
    /// DocumentId.
    /// </summary>
    private byte[] GetCurrencyPaymentStatus(RequestMessageEntity requestEntity)
    {
        return new CurrencyPaymentStatusResponse
        {
            Status = BankStatus.ACCEPTED,
            DocumentId = requestEntity.DocumentNumber
        }.ToBlob();
    }

    /// <summary>
    /// Calling this throws NotSupportedException at once. Since the method is not async, the
    /// exception surfaces synchronously instead of inside a Task.
    /// </summary>
    public Task<byte[]> SecuredPostFileWithAccessTokenAsync(string path, byte[] content, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object>? args = null, Dictionary<string, object>? headers = null,
        CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }

    

    /// <summary>
    /// Non-secured POST replies. Unlike SecuredPostWithAccessTokenAsync it has no
    /// payments-by-requisites arms, so those paths fall through to the BadRequest exception here.
    /// This method does not touch the shared counter.
    /// </summary>
    public async Task<byte[]> PostWithAccessTokenAsync(string path, byte[] content, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object>? args = null, ICollection<IStructuredField>? signFields = null,
        CancellationToken cancellationToken = default)
    {
        // "/api/v1/currency/order" also matches "/api/v1/currency/order/status", but status paths
        // only reach the GET method, so this arm is unaffected. Any new fragment placed above an
        // existing one can capture its paths.
        return path switch
        {
            _ when path.Contains("/api/v1/salary/payment-registry/create-submit") => new PayrollCorrelationResponse
            {
                CorrelationId = "1"
            }.ToBlob(),
            _ when path.Contains("/api/v1/payment/payment-registry/pay") => Array.Empty<byte>(),
            _ when path.Contains("/api/v1/currency/contracts/openapi/registration") => GetCurrencyContractResponse(content).ToBlob(),
            _ when path.Contains("/api/v1/currency/contracts/openapi/amendment") => GetCurrencyContractResponse(content).ToBlob(),
            _ when path.Contains("/api/v1/currency/contracts/openapi/deregistration") => GetCurrencyContractResponse(content).ToBlob(),
            _ when path.Contains("/api/v2/currency/openapi/payment") => GetCurrencyPaymentResponse(content).ToBlob(),
            _ when path.Contains("/api/v1/currency/order") => GetRstsPaymentResponse(content).ToBlob(),
            _ when path.Contains("/api/v2/openapi/reference") => GetSpdPaymentResponse(content).ToBlob(),
            _ when path.Contains("/api/v2/openapi/amendment") => GetSpdPaymentResponse(content).ToBlob(),
            _ when path.Contains("/api/v2/currency/foreign-exchange-transaction") => GetSvoPaymentResponse(content).ToBlob(),
            _ => throw new HttpResponseException(
                "Error",
                System.Net.HttpStatusCode.BadRequest,
                new System.Net.Http.StringContent("Error message"))
        };
    }

    /// <summary>
    /// Builds a registry status reply from the request body, read as a JSON list of external
    /// payment ids. Both Result and ResultError get one entry per id, in input order, so the two
    /// lists always have the same length.
    /// </summary>
    private PaymentRegistryStatusResponse GetPaymentRegistryStatusResponse(byte[] content)
    {
        // Both lists start empty, so an empty id list gives a reply with two empty collections
        // instead of nulls.
        var result = new PaymentRegistryStatusResponse
        {
            Result = new List<RegistryResult>(),
            ResultError = new List<RegistryResultError>()
        };

        var ids = content.ToModel<List<string>>();
        // The position in the list, not the id, decides the outcome. For ids ["a","b","c"], "a"
        // gets DRAFT, "b" DELETED and "c" UNSIGNED, each with a matching message.
        for (var index = 0; index < ids.Count; index++)
        {
            var id = ids[index];
            result.Result.Add(new RegistryResult
            {
                ExternalPaymentId = id,
                Status = GetStatus(index)
            });

            // Every id also gets an error entry, even when its status is a success state such as
            // EXECUTED. Consumers see an error message for every payment.
            result.ResultError.Add(new RegistryResultError
            {
                ExternalPaymentId = id,
                ErrorMessage = GetMessage(index)
            });
        }
            
        return result;
    }

    /// <summary>
    /// Maps a list position to a status: positions 0 to 6 cover DRAFT through DECLINED in order,
    /// and position 7 or higher gives EXECUTED. For example, with nine ids the last three are
    /// EXECUTED.
    /// </summary>
    private BankStatus GetStatus(int index)
    {
        return index switch
        {
            0 => BankStatus.DRAFT,
            1 => BankStatus.DELETED,
            2 => BankStatus.UNSIGNED,
            3 => BankStatus.SIGNED,
            4 => BankStatus.SUBMITTED,
            5 => BankStatus.CANCELLED,
            6 => BankStatus.DECLINED,
            _ => BankStatus.EXECUTED
        };
    }
    
    /// <summary>
    /// Mirrors GetStatus position for position and returns the status name as text, so an entry's
    /// error message always names the status given to the same id. If one switch changes, the other
    /// has to change with it.
    /// </summary>
    private string GetMessage(int index)
    {
        return index switch
        {
            0 => "BankStatus.DRAFT",
            1 => "BankStatus.DELETED",
            2 => "BankStatus.UNSIGNED",
            3 => "BankStatus.SIGNED",
            4 => "BankStatus.SUBMITTED",
            5 => "BankStatus.CANCELLED",
            6 => "BankStatus.DECLINED",
            _ => "BankStatus.EXECUTED"
        };
    }

    /// <summary>
    /// Reads the posted body as the response type itself and returns it unchanged, so whatever
    /// fields the caller sent come back as the registration, amendment or deregistration reply.
    /// </summary>
    private CurrencyContractResponse GetCurrencyContractResponse(byte[] content)
    {
        return content.ToModel<CurrencyContractResponse>();
    }
    
    /// <summary>
    /// Copies OpenApiPaymentId from the posted currency payment into PaymentId, which makes the
    /// caller's own id act as the bank-assigned one.
    /// </summary>
    private CurrencyPaymentResponse GetCurrencyPaymentResponse(byte[] content)
    {
        var request = content.ToModel<CurrencyPaymentRequest>();
        return new CurrencyPaymentResponse
        {
            PaymentId = request.OpenApiPaymentId
        };
    }
    
    /// <summary>
    /// Returns the Document.Id of the posted order as the reply Id. A body without a Document
    /// object fails when that property is read.
    /// </summary>
    private RstsPaymentResponse GetRstsPaymentResponse(byte[] content)
    {
        var request = content.ToModel<RstsPaymentRequest>();
        return new RstsPaymentResponse
        {
            Id = request.Document.Id
        };
    }
    
    /// <summary>
    /// Reads only DocumentId from the body through SpdRequestId and echoes it. Both the reference
    /// and the amendment paths use this.
    /// </summary>
    private SpdResponse GetSpdPaymentResponse(byte[] content)
    {
        var request = content.ToModel<SpdRequestId>();
        return new SpdResponse
        {
            DocumentId = request.DocumentId
        };
    }
    
    /// <summary>
    /// Echoes Document.Id of the posted foreign-exchange transaction as the reply Id, in the same
    /// way as the order helper.
    /// </summary>
    private SvoResponse GetSvoPaymentResponse(byte[] content)
    {
        var request = content.ToModel<SvoRequestId>();
        return new SvoResponse
        {
            Id = request.Document.Id
        };
    }

    /// <summary>
    /// Secured GET only knows the two payroll paths. Any other path throws
    /// SwitchExpressionException carrying the path, not HttpResponseException, so callers that
    /// catch only the HTTP error will not catch it.
    /// </summary>
    public async Task<byte[]> SecuredGetWithAccessTokenAsync(string path, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object>? args = null, CancellationToken cancellationToken = default)
    {
        // Shares OPERATIONS_COUNT with GetWithAccessTokenAsync, so secured calls also count toward
        // the limit of two statement pages with a cursor.
        OPERATIONS_COUNT++;
        // The same ordering rule applies here: the "/create-submit/result" arm must stay above the
        // general payment-registry arm.
        return path switch
        {
            _ when path.Contains("/api/v1/salary/payment-registry/create-submit/result") => new PayrollStatusResponse
            {
                PaymentRegistryId = 1,
                Status = BankStatus.COMPLETED,
                Error = null,
                PaymentErrors = null
            }.ToBlob(),
            _ when path.Contains("/api/v1/salary/payment-registry") => new PayrollPaymentStatusResponse
            {
                CompanyAccountNumber = "40506000000000000900",
                LoadDate = DateTime.Now,
                PaymentsCount = 3,
                Status = BankStatus.EXECUTED,
                TotalSum = 300,
                Payments = new List<PayrollPayment>
                {
                    new()
                    {
                        // This is the same three-payment payroll data as the plain GET, so 3 × 100
                        // gives TotalSum 300. The two copies have to be edited together to stay
                        // consistent.
                        AccountNumber = "40700000000000000001",
                        Number = 1,
                        PaymentPurpose = "Зарплата",
                        Sum = 100,
                        PeriodStart = DateTime.Now,
                        PeriodEnd = DateTime.Now,
                        Status = PayrollEmployeeStatus.UNSIGNED,
                        EmployeeInfo = new PayrollEmployeeInfoResponse
                        {
                            EmployeeId = 1,
                            FirstName = "Иван",
                            LastName = "Иванов",
                            MiddleName = "Иванович"
                        }
                    },
                    new()
                    {
                        AccountNumber = "40700000000000000002",
                        Number = 2,
                        PaymentPurpose = "Зарплата",
                        Sum = 100,
                        PeriodStart = DateTime.Now,
                        PeriodEnd = DateTime.Now,
                        Status = PayrollEmployeeStatus.UNSIGNED,
                        EmployeeInfo = new PayrollEmployeeInfoResponse
                        {
                            EmployeeId = 2,
                            FirstName = "Петр",
                            LastName = "Петров",
                            MiddleName = "Петрович"
                        }
                    },
                    new()
                    {
                        AccountNumber = "40700000000000000003",
                        Number = 3,
                        PaymentPurpose = "Зарплата",
                        Sum = 100,
                        PeriodStart = DateTime.Now,
                        PeriodEnd = DateTime.Now,
                        Status = PayrollEmployeeStatus.UNSIGNED,
                        EmployeeInfo = new PayrollEmployeeInfoResponse
                        {
                            EmployeeId = 3,
                            FirstName = "Сергей",
                            LastName = "Сергеев",
                            MiddleName = "Сергеевич"
                        }
                    }
                }
            }.ToBlob(),
            _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(path)
        };
    }

    /// <summary>
    /// Returns FileId "1" for any path containing "/api/v1/files". Because the method is not async,
    /// an unknown path throws HttpResponseException directly at the call instead of returning a
    /// faulted Task.
    /// </summary>
    public Task<byte[]> PostFileWithAccessTokenAsync(string path, byte[] content, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object>? args = null, Dictionary<string, object>? headers = null, CancellationToken cancellationToken = default)
    {
        return path switch
        {
            _ when path.Contains("/api/v1/files") => Task.FromResult(new UploadResponse { FileId = "1" }.ToBlob()),
            _ => throw new HttpResponseException(
                "Error",
                System.Net.HttpStatusCode.BadRequest,
                new System.Net.Http.StringContent("Error message"))
        };
    }

    /// <summary>
    /// Secured POST covers the same endpoints as PostWithAccessTokenAsync plus
    /// payments-by-requisites. Submitting there returns an empty body, and a status request answers
    /// with per-id statuses built from the posted id list.
    /// </summary>
    public async Task<byte[]> SecuredPostWithAccessTokenAsync(string path, byte[] content, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object>? args = null, ICollection<IStructuredField>? signFields = null, CancellationToken cancellationToken = default)
    {
        // The payments-by-requisites "/submit" and "/statuses" fragments do not contain each
        // other, so their order does not matter. The create-submit fragment must still come before
        // any broader salary fragment that might be added.
        return path switch
        {
            _ when path.Contains("/api/v1/salary/payment-registry/create-submit") => new PayrollCorrelationResponse
            {
                CorrelationId = "1"
            }.ToBlob(),
            _ when path.Contains("/api/v1/payment/payment-registry/pay") => Array.Empty<byte>(),
            _ when path.Contains("/api/v1/payments-orders/payments-by-requisites/submit") => Array.Empty<byte>(),
            _ when path.Contains("/api/v1/payments-orders/payments-by-requisites/statuses") => GetPaymentRegistryStatusResponse(content).ToBlob(),
            _ when path.Contains("/api/v1/currency/contracts/openapi/registration") => GetCurrencyContractResponse(content).ToBlob(),
            _ when path.Contains("/api/v1/currency/contracts/openapi/amendment") => GetCurrencyContractResponse(content).ToBlob(),
            _ when path.Contains("/api/v1/currency/contracts/openapi/deregistration") => GetCurrencyContractResponse(content).ToBlob(),
            _ when path.Contains("/api/v2/currency/openapi/payment") => GetCurrencyPaymentResponse(content).ToBlob(),
            _ when path.Contains("/api/v1/currency/order") => GetRstsPaymentResponse(content).ToBlob(),
            _ when path.Contains("/api/v2/openapi/reference") => GetSpdPaymentResponse(content).ToBlob(),
            _ when path.Contains("/api/v2/openapi/amendment") => GetSpdPaymentResponse(content).ToBlob(),  
            _ when path.Contains("/api/v2/currency/foreign-exchange-transaction") => GetSvoPaymentResponse(content).ToBlob(),
            _ => throw new HttpResponseException(
                "Error",
                System.Net.HttpStatusCode.BadRequest,
                new System.Net.Http.StringContent("Error message"))
        };
    }

    /// <summary>
    /// Downloading files is not supported here. The exception is thrown synchronously, since no
    /// async state machine wraps this method.
    /// </summary>
    public Task<HttpResponse> GetFileWithAccessTokenAsync(string path, string accessToken, long credId, RequestMessageEntity requestEntity, Dictionary<string, object>? args = null, Dictionary<string, object>? headers = null, CancellationToken cancellationToken = default)
    {
        throw new NotSupportedException();
    }
}
