/*
 * Salary agreement as a settable record: contract number with optional start and end dates,
 * organization tax number, branch and place fields, and nested lists of service places, card types
 * and admission value types.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryAgreement;

public class Agreement
{
    public string ContractNumber { get; set; }

    public DateTime? ContractStartDate { get; set; }

    public DateTime? ContractEndDate { get; set; }

    public bool IsReserve { get; set; }

    public string OrgTaxNumber { get; set; }

    public string Tb { get; set; }

    public string Osb { get; set; }

    public string BranchBic { get; set; }

    public string BranchName { get; set; }

    public string PlaceCode { get; set; }

    public string PlaceName { get; set; }

    /// <summary>
    /// The nested collections are declared as IEnumerable, so nothing here keeps them non-null;
    /// check them before iterating.
    /// </summary>
    public IEnumerable<PlaceOfService> PlaceOfServices { get; set; }

    public IEnumerable<CardType> CardTypes { get; set; }

    public IEnumerable<AdmissionValueType> AdmissionValueTypes { get; set; }
}
