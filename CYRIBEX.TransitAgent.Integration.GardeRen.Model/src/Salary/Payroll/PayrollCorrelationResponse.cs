/*
 * Holds the correlation id from a payroll reply, read from the "correlationId" key; it may be
 * null.
 */
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll.Enums;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;

public class PayrollCorrelationResponse
{
    [JsonProperty("correlationId")] public string? CorrelationId { get; set; }
}
