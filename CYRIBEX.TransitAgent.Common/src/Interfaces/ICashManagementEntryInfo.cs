/*
 * Describes one entry of a cash management statement. Sum is held as a string rather than a
 * decimal, so any arithmetic on it needs parsing first.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface ICashManagementEntryInfo
    {
        public CashManagmentEntryType EntryType { get; set; }
        public string Number { get; set; }
        public string Owner { get; set; }
        public string Sum { get; set; }
        public string Purpose { get; set; }
    }
}
