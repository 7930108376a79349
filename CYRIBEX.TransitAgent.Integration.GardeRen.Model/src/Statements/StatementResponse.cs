/*
 * Maps an account statement reply read with Newtonsoft.Json. It has a header with the account and
 * date range, overall balances with a nested per-date list, the operations, and a cursor string.
 * Each Operation nests payer, receiver, counterparty, merchant and tax blocks. BrasaTroData
 * repeats the balances, operations and cursor without the header. Dates stay as strings and
 * amounts are doubles, so callers parse dates and round money themselves.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Statements;

public class StatementResponse
{
    [JsonProperty("statement")] public Statement Statement { get; set; }

    [JsonProperty("balances")] public Balances Balances { get; set; }

    [JsonProperty("operations")] public List<Operation> Operations { get; set; }

    /// <summary>
    /// NextCursor is a plain string; nothing here marks a last page, so callers check it for null
    /// or empty themselves.
    /// </summary>
    [JsonProperty("nextCursor")] public string NextCursor { get; set; }
}

public class Statement
{
    [JsonProperty("accountId")] public string AccountId { get; set; }

    /// <summary>
    /// FromDate and ToDate are strings, so their format is whatever the JSON holds and no date
    /// parsing happens here.
    /// </summary>
    [JsonProperty("fromDate")] public string FromDate { get; set; }

    [JsonProperty("toDate")] public string ToDate { get; set; }

    [JsonProperty("messageId")] public string MessageId { get; set; }

    /// <summary>
    /// CreDtTm keeps the raw text of the "creDtTm" key.
    /// </summary>
    [JsonProperty("creDtTm")] public string CreDtTm { get; set; }
}

public class Balances
{
    /// <summary>
    /// Balances are doubles, so 0.1 + 0.2 gives 0.30000000000000004; round or convert to decimal
    /// before comparing amounts.
    /// </summary>
    [JsonProperty("balanceBegin")] public double BalanceBegin { get; set; }

    [JsonProperty("balanceEnd")] public double BalanceEnd { get; set; }

    [JsonProperty("credit")] public double Credit { get; set; }

    [JsonProperty("debit")] public double Debit { get; set; }

    [JsonProperty("creditAuthorizations")] public double CreditAuthorizations { get; set; }

    [JsonProperty("debitAuthorizations")] public double DebitAuthorizations { get; set; }

    /// <summary>
    /// A missing key leaves OperationsCount at 0, which looks the same as a real zero.
    /// </summary>
    [JsonProperty("operationsCount")] public int OperationsCount { get; set; }

    /// <summary>
    /// The inner JSON key "balances" maps to BalancesDetails, while the outer "balances" key maps
    /// to StatementResponse.Balances, so the same key name appears at two levels.
    /// </summary>
    [JsonProperty("balances")] public List<BalanceDetail> BalancesDetails { get; set; }
}

/// <summary>
/// Has the same amount and count fields as Balances plus a Date string, but no nested list.
/// </summary>
public class BalanceDetail
{
    [JsonProperty("date")] public string Date { get; set; }

    [JsonProperty("balanceBegin")] public double BalanceBegin { get; set; }

    [JsonProperty("balanceEnd")] public double BalanceEnd { get; set; }

    [JsonProperty("credit")] public double Credit { get; set; }

    [JsonProperty("debit")] public double Debit { get; set; }

    [JsonProperty("creditAuthorizations")] public double CreditAuthorizations { get; set; }

    [JsonProperty("debitAuthorizations")] public double DebitAuthorizations { get; set; }

    [JsonProperty("operationsCount")] public int OperationsCount { get; set; }
}

/// <summary>
/// Payer and Receiver declare identical keys but are separate types, so a change to one does not
/// carry over to the other.
/// </summary>
public class Payer
{
    [JsonProperty("acct")] public string Acct { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("inn")] public string Inn { get; set; }

    [JsonProperty("kpp")] public string Kpp { get; set; }

    [JsonProperty("bicRu")] public string BicRu { get; set; }

    [JsonProperty("bicSwift")] public string BicSwift { get; set; }

    [JsonProperty("bankName")] public string BankName { get; set; }

    [JsonProperty("corAcct")] public string CorAcct { get; set; }
}

public class Receiver
{
    [JsonProperty("acct")] public string Acct { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("inn")] public string Inn { get; set; }

    [JsonProperty("kpp")] public string Kpp { get; set; }

    [JsonProperty("bicRu")] public string BicRu { get; set; }

    [JsonProperty("bicSwift")] public string BicSwift { get; set; }

    [JsonProperty("bankName")] public string BankName { get; set; }

    [JsonProperty("corAcct")] public string CorAcct { get; set; }
}

/// <summary>
/// Uses different keys than Payer and Receiver for similar data, such as "account" and
/// "corrAccount" instead of "acct" and "corAcct".
/// </summary>
public class CounterParty
{
    [JsonProperty("account")] public string Account { get; set; }

    [JsonProperty("bankBic")] public string BankBic { get; set; }

    [JsonProperty("bankName")] public string BankName { get; set; }

    [JsonProperty("bankSwiftCode")] public string BankSwiftCode { get; set; }

    [JsonProperty("corrAccount")] public string CorrAccount { get; set; }

    [JsonProperty("inn")] public string Inn { get; set; }

    [JsonProperty("kpp")] public string Kpp { get; set; }

    [JsonProperty("name")] public string Name { get; set; }
}

public class Merch
{
    [JsonProperty("address")] public string Address { get; set; }

    [JsonProperty("city")] public string City { get; set; }

    [JsonProperty("index")] public string Index { get; set; }

    [JsonProperty("country")] public string Country { get; set; }

    [JsonProperty("name")] public string Name { get; set; }
}

/// <summary>
/// Every Tax field is a string, including docDate, so no format check happens on read.
/// </summary>
public class Tax
{
    [JsonProperty("kbk")] public string Kbk { get; set; }

    [JsonProperty("oktmo")] public string Oktmo { get; set; }

    [JsonProperty("payerStatus")] public string PayerStatus { get; set; }

    [JsonProperty("evidence")] public string Evidence { get; set; }

    [JsonProperty("period")] public string Period { get; set; }

    [JsonProperty("nalType")] public string NalType { get; set; }

    [JsonProperty("docNumber")] public string DocNumber { get; set; }

    [JsonProperty("docDate")] public string DocDate { get; set; }

    [JsonProperty("uin")] public string Uin { get; set; }

    [JsonProperty("thirdPartyInn")] public string ThirdPartyInn { get; set; }

    [JsonProperty("thirdPartyKpp")] public string ThirdPartyKpp { get; set; }
}

public class Operation
{
    [JsonProperty("operationDate")] public string OperationDate { get; set; }

    [JsonProperty("operationId")] public string OperationId { get; set; }

    [JsonProperty("operationStatus")] public string OperationStatus { get; set; }

    [JsonProperty("accountNumber")] public string AccountNumber { get; set; }

    [JsonProperty("bic")] public string Bic { get; set; }

    [JsonProperty("typeOfOperation")] public string TypeOfOperation { get; set; }

    [JsonProperty("category")] public string Category { get; set; }

    [JsonProperty("trxnPostDate")] public string TrxnPostDate { get; set; }

    [JsonProperty("authorizationDate")] public string AuthorizationDate { get; set; }

    [JsonProperty("drawDate")] public string DrawDate { get; set; }

    [JsonProperty("chargeDate")] public string ChargeDate { get; set; }

    [JsonProperty("docDate")] public string DocDate { get; set; }

    [JsonProperty("documentNumber")] public string DocumentNumber { get; set; }

    [JsonProperty("payVo")] public string PayVo { get; set; }

    [JsonProperty("vo")] public string Vo { get; set; }

    /// <summary>
    /// Priority is a non-nullable int, so a missing key leaves it at 0.
    /// </summary>
    [JsonProperty("priority")] public int Priority { get; set; }

    /// <summary>
    /// OperationAmount, AccountAmount and RubleAmount are separate doubles; nothing here converts
    /// between them, so each keeps the value from the JSON.
    /// </summary>
    [JsonProperty("operationAmount")] public double OperationAmount { get; set; }

    /// <summary>
    /// Kept as a string, so a code such as "008" keeps its leading zeros.
    /// </summary>
    [JsonProperty("operationCurrencyDigitalCode")]
    public string OperationCurrencyDigitalCode { get; set; }

    [JsonProperty("accountAmount")] public double AccountAmount { get; set; }

    [JsonProperty("accountCurrencyDigitalCode")]
    public string AccountCurrencyDigitalCode { get; set; }

    [JsonProperty("rubleAmount")] public double RubleAmount { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    [JsonProperty("payPurpose")] public string PayPurpose { get; set; }

    [JsonProperty("payer")] public Payer Payer { get; set; }

    [JsonProperty("receiver")] public Receiver Receiver { get; set; }

    [JsonProperty("counterParty")] public CounterParty CounterParty { get; set; }

    [JsonProperty("cardNumber")] public string CardNumber { get; set; }

    /// <summary>
    /// Ucid is a non-nullable long, so a JSON null here makes Newtonsoft throw.
    /// </summary>
    [JsonProperty("ucid")] public long Ucid { get; set; }

    [JsonProperty("mcc")] public string Mcc { get; set; }

    [JsonProperty("merch")] public Merch Merch { get; set; }

    [JsonProperty("authCode")] public string AuthCode { get; set; }

    [JsonProperty("rrn")] public string Rrn { get; set; }

    [JsonProperty("acquirerId")] public string AcquirerId { get; set; }

    [JsonProperty("tax")] public Tax Tax { get; set; }
}

/// <summary>
/// Carries the same balances, operations and cursor as StatementResponse without the statement
/// header, and reuses the same nested types.
/// </summary>
public class BrasaTroData
{
    [JsonProperty("balances")] public Balances Balances { get; set; }

    [JsonProperty("operations")] public List<Operation> Operations { get; set; }

    [JsonProperty("nextCursor")] public string NextCursor { get; set; }
}
