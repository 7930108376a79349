/*
 * Payroll register as returned: header with organization, authorized person, account, contract and
 * loan details, the total amount, and nested employee lines and payment documents.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryProject.Payroll;

public class PayrollResponse
{
    public string ExternalId { get; set; }

    /// <summary>
    /// Date, ContractDate and LoanDate are strings rather than DateTime, so this type does no
    /// parsing or format check on them.
    /// </summary>
    public string Date { get; set; }

    public string Number { get; set; }

    public string OrgTaxNumber { get; set; }

    public string OrgName { get; set; }

    public string AuthPersonName { get; set; }

    public string AuthPersonTelfax { get; set; }

    public string Account { get; set; }

    public string Bic { get; set; }

    public string AdmissionValue { get; set; }

    public string ContractNumber { get; set; }

    public string ContractDate { get; set; }

    public MoneyAmount Amount { get; set; }

    public string EmployeesNumber { get; set; }

    public string LoanNumber { get; set; }

    public string LoanDate { get; set; }

    public MoneyAmount LoanAmount { get; set; }

    public IEnumerable<EmployeeSalaryResponse> EmployeeSalaries { get; set; }

    public IEnumerable<PaymentDocument> PayDocs { get; set; }

    /// <summary>
    /// Month and Year are kept as strings too.
    /// </summary>
    public string Month { get; set; }

    public string Year { get; set; }
}
