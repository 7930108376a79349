/*
 * Employee line as reported back: the same name, account and amount fields as the request, plus a
 * Result string and a BankMessage, and no withheld sum.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryProject.Payroll;

public sealed class EmployeeSalaryResponse
{
    public string LastName { get; set; }

    public string FirstName { get; set; }

    public string MiddleName { get; set; }

    public string Account { get; set; }

    public MoneyAmount Amount { get; set; }

    public string Result { get; set; }

    public string BankMessage { get; set; }
}
