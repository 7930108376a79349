/*
 * Code, name and type of one admission value listed on an agreement.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryAgreement;

public class AdmissionValueType
{
    public string AdmissionCode { get; set; }

    public string AdmissionName { get; set; }

    public string AdmissionType { get; set; }
}
