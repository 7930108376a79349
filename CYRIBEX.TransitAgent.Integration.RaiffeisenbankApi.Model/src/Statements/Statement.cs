/*
 * Models one account statement: account, currency and organization, opening and closing balances,
 * credit and debit totals with their document counts, each amount also in a Rur variant, and the
 * list of Transaction entries.
 */
using System;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Statements
{
    public class Statement
    {
        public string DocumentNumber { get; set; }
        public string AccountNumber { get; set; }
        public DateTime? Date { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// Amounts and counts are all nullable, so an absent value is null rather than zero.
        /// </summary>
        public decimal? IncomeBalance { get; set; }
        public decimal? IncomeBalanceRur { get; set; }
        public decimal? CreditAmount { get; set; }
        public decimal? CreditAmountRur { get; set; }
        public int? CreditDocumentsCount { get; set; }
        public decimal? DebitAmount { get; set; }
        public decimal? DebitAmountRur { get; set; }
        public int? DebitDocumentsCount { get; set; }
        public decimal? OutcomeBalance { get; set; }
        public decimal? OutcomeBalanceRur { get; set; }
        public string OrganizationName { get; set; }

        /// <summary>
        /// Left null unless assigned.
        /// </summary>
        public ICollection<Transaction> Transactions { get; set; }
    }
}
