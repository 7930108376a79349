/*
 * One adapter user: organization and contact fields, an error string, crypto info, and lists of
 * salary and credit agreements.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.CreditAgreement;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Crypto;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.SalaryAgreement;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Users;

public sealed class UserResponse
{
    public CryptoInfo CryptoInfo { get; set; }

    public string ErrorString { get; set; }

    public string OrgName { get; set; }

    public string ClientId { get; set; }

    public string UserHash { get; set; }

    public string Kpp { get; set; }

    public string Inn { get; set; }

    public string OrgFullName { get; set; }

    public string PhoneNumber { get; set; }

    public string Name { get; set; }

    public List<Agreement> Agreements { get; set; }

    /// <summary>
    /// The type is qualified as CreditAgreement.CreditAgreement because the bare name would resolve
    /// to the CreditAgreement namespace, not the class.
    /// </summary>
    public List<CreditAgreement.CreditAgreement> CreditAgreements { get; set; }
}
