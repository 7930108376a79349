/*
 * Service place listed on an agreement: code, name and address, alongside the string fields Tb,
 * Osb and Vsp.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryAgreement;

public class PlaceOfService
{
    public string PlaceCode { get; set; }

    public string PlaceName { get; set; }

    public string PlaceAddress { get; set; }

    public string Tb { get; set; }

    public string Osb { get; set; }

    public string Vsp { get; set; }
}
