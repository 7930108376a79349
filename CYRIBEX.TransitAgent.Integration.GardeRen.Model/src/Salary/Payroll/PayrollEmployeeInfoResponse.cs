/*
 * Adds an integer employee id to the inherited name fields for payroll replies.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;

public class PayrollEmployeeInfoResponse : PayrollEmployeeInfoRequest
{
    [JsonProperty("employeeId")] public int EmployeeId { get; set; }
}
