/*
 * Credit/debit entry kind; EnumMember gives the serialized text, with explicit numbers 1 and 2.
 */
using System.Runtime.Serialization;

namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum CashManagmentEntryType
    {
        [EnumMember(Value = "CREDIT")]
        CREDIT = 1,
        [EnumMember(Value = "DEBIT")]
        DEBIT = 2
    }
}
