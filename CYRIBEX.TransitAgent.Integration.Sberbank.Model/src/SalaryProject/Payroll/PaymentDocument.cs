/*
 * Payment document attached to a payroll: number, payer and payee account with bank BIC, purpose
 * and amount. DocDate is a plain string, so this type does not parse it into a DateTime.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryProject.Payroll;

public sealed class PaymentDocument
{
    public string Number { get; set; }
    
    public string DocDate { get; set; }
    
    public string PayerAccount { get; set; }
    
    public string PayerBic { get; set; }
    
    public string PayeeAccount { get; set; }
    
    public string PayeeBic { get; set; }
    
    public string Purpose { get; set; }
    
    public MoneyAmount Amount { get; set; }
}
