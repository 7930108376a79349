/*
 * Decides whether a BankStatus is final by checking it against a fixed set of four statuses.
 */
using System.Linq;
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Extensions
{
    public static class BankStatusExtensions
    {
        /// <summary>
        /// Unknown, Accepted, Processing, New, Pending, Received and Sent are absent, so
        /// IsFinalStatus returns false for them.
        /// </summary>
        private static readonly BankStatus[] FinalStatuses = { BankStatus.Processed, BankStatus.Rejected, BankStatus.Deleted, BankStatus.Corrected };

        public static bool IsFinalStatus(this BankStatus bankStatus)
        {
            return FinalStatuses.Contains(bankStatus);
        }
    }
}
