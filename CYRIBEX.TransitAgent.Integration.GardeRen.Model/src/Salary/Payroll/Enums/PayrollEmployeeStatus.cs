/*
 * Payroll employee statuses, each mapped by EnumMember to an identical uppercase string for
 * data-contract serialization.
 */
using System.Runtime.Serialization;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll.Enums;

public enum PayrollEmployeeStatus
{
    /// <summary>
    /// As member 0, WAITING is the default, so an unset status reads as WAITING.
    /// </summary>
    [EnumMember(Value = "WAITING")] WAITING,

    [EnumMember(Value = "ACCEPTED")] ACCEPTED,

    [EnumMember(Value = "EXECUTED")] EXECUTED,

    [EnumMember(Value = "REJECTED")] REJECTED,

    [EnumMember(Value = "CANCELLED")] CANCELLED,

    [EnumMember(Value = "DELETED")] DELETED,

    [EnumMember(Value = "UNSIGNED")] UNSIGNED
}
