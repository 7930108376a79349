/*
 * Response-side package type that adds nothing to BaseBankLetterPackage and only gives it its own
 * name.
 */
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter
{
    public class BaseBankLetterPackageResponse<T> : BaseBankLetterPackage<T>
    {
    }
}
