/*
 * Employee statuses implicitly numbered 0 to 12, with UNKNOWN as the zero default, so an unset
 * value reads as UNKNOWN.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum EmployeeStatus
    {
        UNKNOWN,
        CREDITED,
        NOT_CREDITED,
        MISSING_ACCOUNT,
        CLOSED_ACCOUNT,
        FIO_ERROR,
        CREDITED_SNP,
        RECEIVED,
        PROCESSING,
        ACCOUNT_OPENED,
        ACCOUNT_NOT_OPENED,
        PROCESSED,
        REJECTED
    }
}
