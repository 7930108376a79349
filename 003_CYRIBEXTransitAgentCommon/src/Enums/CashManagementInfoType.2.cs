namespace CYRIBEX.TransitAgent.Common.Enums
{
    /// <summary>
    /// Ordinal values; add new members only at the end.
    /// </summary>
    public enum CashManagementInfoType
    {
        Statement,
        AccountReport,
        StatementRequest,
        Swift,
    }
}
