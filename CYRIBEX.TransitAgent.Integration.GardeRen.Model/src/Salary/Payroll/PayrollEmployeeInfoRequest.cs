/*
 * Holds an employee's name parts for payroll JSON; only the middle name may be null, and
 * PayrollEmployeeInfoResponse extends this type.
 */
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;

public class PayrollEmployeeInfoRequest
{
    [JsonProperty("firstName")] public string FirstName { get; set; }

    [JsonProperty("lastName")] public string LastName { get; set; }

    [JsonProperty("middleName")] public string? MiddleName { get; set; }
}
