using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll
{
    /// <inheritdoc cref="ExportPaymentStatusRegistryResponse"/>
    public class PayrollPaymentStatusResponse
    {
        /// <inheritdoc cref="BankStatus"/>
        [JsonProperty("status")]
        public BankStatus Status { get; set; }

        /// <inheritdoc cref="CompanyAccountNumber"/>
        [JsonProperty("companyAccountNumber")]
        public string CompanyAccountNumber { get; set; }

        /// <inheritdoc cref="LoadDate"/>
        [JsonProperty("loadDate")]
        public DateTime LoadDate { get; set; }

        /// <inheritdoc cref="PaymentsCount"/>
        [JsonProperty("paymentsCount")]
        public int PaymentsCount { get; set; }

        /// <inheritdoc cref="TotalSum"/>
        [JsonProperty("totalSum")]
        public decimal TotalSum { get; set; }

        /// <inheritdoc cref="Payments"/>
        [JsonProperty("payments")]
        public List<PayrollPayment> Payments { get; set; }
    }
}
