/*
 * Describes a payroll registry submission serialized with Newtonsoft.Json. Header fields give the
 * company account, load date and creation type. A list of nested Payment entries pairs each
 * recipient account and employee name block with an amount, a revenue type code and a collection
 * amount.
 */
using System;
using System.Collections.Generic;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll.Enums;
using Newtonsoft.Json;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll;

public class PayrollCreateRequest
{
    /// <summary>
    /// Nullable, so the key may be absent or null in the JSON without an error.
    /// </summary>
    [JsonProperty("correlationId")] public string? CorrelationId { get; set; }

    /// <summary>
    /// ID счета для ПП
    /// </summary>
    [JsonProperty("companyAccountNumber")]
    public string CompanyAccountNumber { get; set; }

    [JsonProperty("loadDate")] public DateTime LoadDate { get; set; }

    [JsonProperty("registryCreateType")] public string RegistryCreateType { get; set; }

    /// <summary>
    /// Payment is nested inside this class, so outside code refers to it as
    /// PayrollCreateRequest.Payment.
    /// </summary>
    [JsonProperty("payments")] public List<Payment> Payments { get; set; }


    public class Payment
    {
        [JsonProperty("number")] public int Number { get; set; }

        [JsonProperty("accountNumber")] public string AccountNumber { get; set; }

        [JsonProperty("paymentPurpose")] public string PaymentPurpose { get; set; }

        [JsonProperty("employeeInfo")] public PayrollEmployeeInfoRequest EmployeeInfo { get; set; }

        /// <summary>
        /// Sum and CollectionAmount are decimal, so money stays exact here, unlike the double
        /// amounts in the statement models.
        /// </summary>
        [JsonProperty("sum")] public decimal Sum { get; set; }

        [JsonProperty("revenueTypeCode")] public string RevenueTypeCode { get; set; }

        [JsonProperty("collectionAmount")] public decimal CollectionAmount { get; set; }
    }
}
