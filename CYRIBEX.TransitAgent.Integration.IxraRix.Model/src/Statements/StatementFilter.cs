/*
 * Filter for a statement request: account number, bank, date range, and whether to show tax
 * payment details. The nested bank and date range types have no JsonProperty attributes of their
 * own.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Statements
{
    public class StatementFilter
    {
        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }
        [JsonProperty("bank")]
        public StatementFilterBank Bank { get; set; }
        [JsonProperty("dateRange")]
        public StatementFilterDateRange DateRange { get; set; }
        [JsonProperty("showTaxPaymentsDetails")]
        public bool ShowTaxPaymentsDetails { get; set; }
    }
}
