using System.Linq;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Extensions
{
    public static class BankStatusExtensions
    {
        /// <summary>
        /// Statuses missing from this list, including UNKNOWN and CANCELED, are reported as not
        /// final. The ISO 20022 statuses read from pain.002 have their final ones here too: Rejected,
        /// PartiallyAccepted, Accepted, Deleted and NotFound stand beside REJECTED, PARTIALLY_DONE, DONE,
        /// DELETED and PAYMENT_ID_NOT_FOUND.
        /// </summary>
        private static readonly BankStatus[] FinalStatuses = 
        {
            BankStatus.REJECTED, 
            BankStatus.PARTIALLY_DONE,
            BankStatus.DONE, 
            BankStatus.DELETED, 
            BankStatus.PAYMENT_ID_NOT_FOUND, 
            BankStatus.DUPLICATE,
            BankStatus.RECEIVED_WITH_ERRORS,
            BankStatus.DELIVERY_ERROR,
            BankStatus.Rejected,
            BankStatus.PartiallyAccepted,
            BankStatus.Accepted,
            BankStatus.Deleted,
            BankStatus.NotFound
        };

        /// <summary>
        /// Checks membership in FinalStatuses only; the enum's numeric order plays no part.
        /// </summary>
        public static bool IsFinalStatus(this BankStatus bankStatus) => FinalStatuses.Contains(bankStatus);
    }
}
