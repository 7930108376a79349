/*
 * Card type entry of an agreement with people group, bonus program and deposit codes; a null
 * EndDate means no end date was given.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryAgreement;

public class CardType
{
    public string TypeCode { get; set; }

    public string TypeName { get; set; }

    public string PeopleGroupCode { get; set; }

    public string PeopleGroupName { get; set; }

    public string BonusProgramCode { get; set; }

    public string DepositTypeCode { get; set; }

    public string DepositSubTypeCode { get; set; }

    public DateTime? EndDate { get; set; }
}
