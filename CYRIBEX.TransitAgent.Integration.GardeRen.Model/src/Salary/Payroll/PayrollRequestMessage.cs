using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Salary.Payroll
{
    /// <summary>
    /// Тело сообщения запроса создания зарплатных выплат
    /// </summary>
    public class PayrollRequestMessage
    {
        /// <inheritdoc cref="PayrollCreateRequest"/>
        [JsonProperty("create")]
        public PayrollCreateRequest Create { get; set; }

        /// <inheritdoc cref="PayrollPaymentRequest"/>
        [JsonProperty("pay")]
        public PayrollPaymentRequest Pay { get; set; }
    }
}
