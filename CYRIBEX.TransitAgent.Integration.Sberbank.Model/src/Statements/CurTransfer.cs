/*
 * Currency transfer details of a statement transaction as a flat set of settable strings with no
 * logic. It holds every property of SwiftTransfer under the same names, plus eight more: Inn, bank
 * BIC, bank correspondent account and Kpp for both payer and payee, which together match the payer
 * and payee fields of RurTransfer.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Statements;

public class CurTransfer
{
    /// <summary>
    /// Every field is a string, times, amounts and rates included, so this type neither parses nor
    /// validates any of them.
    /// </summary>
    public string MessageType { get; set; }
    /// <summary>
    /// Parties from here down to the beneficiary bank each come as an Option, Account and Name
    /// triple, in that order.
    /// </summary>
    public string OrderingCustomerOption { get; set; }
    public string OrderingCustomerAccount { get; set; }
    public string OrderingCustomerName { get; set; }
    public string OrderingInstitutionOption { get; set; }
    public string OrderingInstitutionAccount { get; set; }
    public string OrderingInstitutionName { get; set; }
    public string SenderCorrespondentOption { get; set; }
    public string SenderCorrespondentAccount { get; set; }
    public string SenderCorrespondentName { get; set; }
    public string ReceiverCorrespondentOption { get; set; }
    public string ReceiverCorrespondentAccount { get; set; }
    public string ReceiverCorrespondentName { get; set; }
    public string IntermediaryBankOption { get; set; }
    public string IntermediaryBankAccount { get; set; }
    public string IntermediaryBankName { get; set; }
    public string BeneficiaryBankOption { get; set; }
    public string BeneficiaryBankAccount { get; set; }
    public string BeneficiaryBankName {  get; set; }
    /// <summary>
    /// The beneficiary customer has only account and name, no option.
    /// </summary>
    public string BeneficiaryCustomerAccount { get; set; }
    public string BeneficiaryCustomerName { get; set; }
    public string MessageOriginator { get; set; }
    public string MessageDestinator { get; set; }
    public string MessageIdentifier { get; set; }
    public string MessageSendTime { get; set; }
    public string MessageReceiveTime { get; set; }
    public string TransactionReferenceNumber { get; set; }
    public string TransactionRelatedReference { get; set; }
    public string BankOperationCode { get; set; }
    public string InstructionCode { get; set; }
    public string TransactionTypeCode { get; set; }
    /// <summary>
    /// Amount and rate fields arrive as raw text; convert them before any arithmetic or comparison.
    /// </summary>
    public string ValueDateCurrencyInterbankSettledAmount { get; set; }
    public string InstructedAmount { get; set; }
    public string ExchangeRate { get; set; }
    public string RemittanceInformation { get; set; }
    public string DetailsOfCharges { get; set; }
    public string SenderCharges { get; set; }
    public string ReceiverCharges { get; set; }
    public string SenderToReceiverInformation { get; set; }
    public string RegulatoryReporting { get; set; }
    public string Urgent { get; set; }
    /// <summary>
    /// Payer and payee blocks: account, name, Inn, bank name, BIC, correspondent account and Kpp.
    /// </summary>
    public string PayerAccount { get; set; }
    public string PayerName { get; set; }
    public string PayerInn { get; set; }
    public string PayerBankName { get; set; }
    public string PayerBankBic { get; set; }
    public string PayerBankCorrAccount { get; set; }
    public string PayerKpp { get; set; }
    public string PayeeAccount { get; set; }
    public string PayeeName { get; set; }
    public string PayeeInn { get; set; }
    public string PayeeBankName { get; set; }
    public string PayeeBankBic { get; set; }
    public string PayeeBankCorrAccount { get; set; }
    public string PayeeKpp { get; set; }
}
