/*
 * Ruble transfer details of a statement transaction: payer and payee blocks with account, name,
 * Inn, Kpp, bank name, BIC and correspondent account, then purpose code, dates, delivery kind and
 * paying condition, and nested departmental and document details.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

public sealed class RurTransfer
{
    public string PayerAccount { get; set; }
    public string PayerName { get; set; }
    public string PayerInn { get; set; }
    public string PayerKpp { get; set; }
    public string PayerBankName { get; set; }
    public string PayerBankBic { get; set; }
    public string PayerBankCorrAccount { get; set; }
    public string PayeeAccount { get; set; }
    public string PayeeName { get; set; }
    public string PayeeInn { get; set; }
    public string PayeeKpp { get; set; }
    public string PayeeBankName { get; set; }
    public string PayeeBankBic { get; set; }
    public string PayeeBankCorrAccount { get; set; }
    public string PurposeCode { get; set; }
    /// <summary>
    /// ReceiptDate and ValueDate are non-nullable, so an unset value reads as DateTime.MinValue.
    /// </summary>
    public DateTime ReceiptDate { get; set; }
    public DateTime ValueDate { get; set; }
    public string DeliveryKind { get; set; }
    public string PayingCondition { get; set; }
    public DepartmentalInfo DepartmentalInfo { get; set; }
    public CartInfo CartInfo { get; set; }
}
