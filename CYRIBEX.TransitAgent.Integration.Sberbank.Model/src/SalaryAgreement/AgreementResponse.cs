/*
 * Salary agreements of one organization, returned with its name and user hash.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryAgreement;

public class AgreementResponse
{
    public IEnumerable<Agreement> Agreements { get; set; }

    public string OrgName { get; set; }

    public string UserHash { get; set; }
}
