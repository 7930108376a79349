/*
 * Tells whether a bank status is final by looking it up in a fixed four-entry array.
 */
using System.Linq;
using CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Extensions
{
    public static class BankStatusExtensions
    {
        private static readonly BankStatus[] FinalStatuses = {
            BankStatus.REJECTED,
            BankStatus.PARTIALLY_DONE,
            BankStatus.DONE,
            BankStatus.DELETED
        };

        /// <summary>
        /// Only REJECTED, PARTIALLY_DONE, DONE and DELETED return true. UNKNOWN, PENDING, PROCESSED
        /// and PROCESSING_ERROR return false.
        /// </summary>
        public static bool IsFinalStatus(this BankStatus bankStatus) => FinalStatuses.Contains(bankStatus);
    }
}
