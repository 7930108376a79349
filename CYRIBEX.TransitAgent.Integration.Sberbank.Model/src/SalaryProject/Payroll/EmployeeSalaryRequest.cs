/*
 * One employee line of a payroll request: full name, account and an amount as MoneyAmount, with an
 * optional withheld sum held as a bare decimal.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Common;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryProject.Payroll;

public sealed class EmployeeSalaryRequest
{
    public string LastName { get; set; }

    public string FirstName { get; set; }

    public string MiddleName { get; set; }

    public string Account { get; set; }

    public decimal? WithheldAmount { get; set; }

    public MoneyAmount Amount { get; set; }
}
