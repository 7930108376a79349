using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

/// <summary>
/// One statement line. At most one of CurTransfer, SwiftTransfer or RurTransfer is expected, and
/// the others are null.
/// </summary>
public sealed class Transaction
{
    public string OperationCode { get; set; }

    /// <summary>
    /// DocumentDate below stays a string while OperationDate is typed.
    /// </summary>
    public DateTime OperationDate { get; set; }

    public TransactionDirection Direction { get; set; }

    /// <summary>
    /// Номер документа.
    /// </summary>
    public string Number { get; set; }

    public string DocumentDate { get; set; }

    /// <summary>
    /// Приоритет документа.
    /// </summary>
    public int Priority { get; set; }

    /// <summary>
    /// Назначение платежа.
    /// </summary>
    public string PaymentPurpose { get; set; }

    /// <summary>
    /// Счет контрагента в плательщик/получатель.код валюты плательщика.тип счета.квалификатор счета
    /// </summary>
    public string CorrespondingAccount { get; set; }

    /// <summary>
    /// Вид курсовой разницы в валюте
    /// </summary>
    public string Revaln { get; set; }

    /// <summary>
    /// Сумма в рублях.
    /// </summary>
    public MoneyAmount AmountRub { get; set; }

    /// <summary>
    /// Сумма в операционной валюте.
    /// </summary>
    public MoneyAmount Amount { get; set; }

    /// <summary>
    /// Set for currency transfers; null otherwise.
    /// </summary>
    public CurTransfer CurTransfer { get; set; }

    public SwiftTransfer SwiftTransfer { get; set; }

    /// <summary>
    /// Set for ruble transfers.
    /// </summary>
    public RurTransfer RurTransfer { get; set; }
}
