namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums
{
    /// <summary>
    /// Implicit values from 0 upward. Inserting a member shifts every later value.
    /// </summary>
    public enum BankStatus
    {
        /// <summary>
        /// The zero value, so this is what an unset status holds.
        /// </summary>
        Unknown,
        Accepted,
        Processing,
        Processed,
        Rejected,
        New,
        Pending,
        Deleted,
        Corrected,

        // Statuses the adapter sets itself, added after the existing values.
        Received,
        Sent
    }
}
