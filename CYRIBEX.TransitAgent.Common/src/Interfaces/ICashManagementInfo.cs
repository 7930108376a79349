/*
 * Describes a cash management statement for one account over the period from FromDateTime to
 * ToDateTime. It holds the statement's balances and turnovers, all as strings, along with a type
 * and a list of entries. BankName has only a getter, so each implementer supplies its own value.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface ICashManagementInfo
    {
        public string BankName { get; }
        public DateTime CreateDateTime { get; set; }
        public string AccountNumber { get; set; }
        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
        public string IncomingBalance { get; set; }
        public string OutgoingBalance { get; set; }
        public string AvailableBalance { get; set; }
        public string TurnoverDebit { get; set; }
        public string TurnoverCredit { get; set; }
        public CashManagementInfoType Type { get; set; }
        /// <summary>
        /// Holds the statement lines, each typed as the ICashManagementEntryInfo interface so that
        /// any implementation can be stored.
        /// </summary>
        public List<ICashManagementEntryInfo> Entries { get; set; }
    }
}
