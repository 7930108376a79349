/*
 * Represents one payroll payment as reported back: its line number, a PayrollEmployeeStatus value,
 * the employee block with id, the account, purpose and amount, and a period range.
 */
using System;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll.Enums;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;

public class PayrollPayment
{
    [JsonProperty("number")] public int Number { get; set; }

    [JsonProperty("status")] public PayrollEmployeeStatus Status { get; set; }

    /// <summary>
    /// Uses the response name type, so the nested block also carries employeeId.
    /// </summary>
    [JsonProperty("employeeInfo")] public PayrollEmployeeInfoResponse EmployeeInfo { get; set; }

    [JsonProperty("accountNumber")] public string AccountNumber { get; set; }

    [JsonProperty("paymentPurpose")] public string PaymentPurpose { get; set; }

    [JsonProperty("sum")] public decimal Sum { get; set; }

    /// <summary>
    /// PeriodStart and PeriodEnd are non-nullable DateTime, so a missing key leaves
    /// DateTime.MinValue.
    /// </summary>
    [JsonProperty("periodStart")] public DateTime PeriodStart { get; set; }

    [JsonProperty("periodEnd")] public DateTime PeriodEnd { get; set; }
}
