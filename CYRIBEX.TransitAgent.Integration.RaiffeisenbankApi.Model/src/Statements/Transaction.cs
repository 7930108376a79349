/*
 * Models one statement entry: the contractor's INN, name, account and bank, the debit or credit
 * amount, purpose, operation type, value, operation and statement dates, and several identifiers
 * of the operation.
 */
using System;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Statements
{
    public class Transaction
    {
        public string ContractorInn { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from false when no value is given.
        /// </summary>
        public bool? CreditDocument { get; set; }
        /// <summary>
        /// Debet and Credit are two separate nullable amounts rather than one signed value.
        /// </summary>
        public decimal? Debet { get; set; }
        public decimal? Credit { get; set; }
        public string DocumentNumber { get; set; }
        public string Account { get; set; }
        public string OrganizationName { get; set; }
        public string Purpose { get; set; }
        public DateTime? ValuationDate { get; set; }
        public string ContractorName { get; set; }
        public DateTime? OperationDate { get; set; }
        public string OperationType { get; set; }
        public DateTime? StatementDate { get; set; }
        /// <summary>
        /// A nullable bool, so it holds only true, false or null.
        /// </summary>
        public bool? StatementType { get; set; }
        public string Avisetype { get; set; }
        public string ContractorAccount { get; set; }
        // Не идентификаторы БИК. Наименования банков.
        public string ContractorBankName { get; set; }
        public string AccountCurrency { get; set; }
        public string Uip { get; set; }
        public string IntradayOperationId { get; set; }
        public string RubPaymentId { get; set; }
    }
}
