/*
 * Bank-side document statuses with fixed numeric values. Zero is UNKNOWN, the default of an unset
 * field, and BankStatusExtensions treats four values as final.
 */
namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Enums
{
    public enum BankStatus
    {
        UNKNOWN = 0,
        SEND_ERROR = 1,
        IMPORTED = 2,
        REJECTED = 3,
        PENDING = 4,
        DRAFT = 5,
        PARTIALLY_DONE = 6,
        DONE = 7,
        DELETED = 8,
        RECEIVED = 9,
        ACCEPTEDCHECKED = 10,
        PROCESSED = 11,
        PROCESSING_ERROR = 12
    }
}
