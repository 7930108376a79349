/*
 * Request-side package type, an empty subclass of BaseBankLetterPackage with no added members.
 */
using CYRIBEX.TransitAgent.Integration.IxraRix.Model.BankLetter.Request;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.BankLetter
{
    public class BaseBankLetterPackageRequest<T> : BaseBankLetterPackage<T>
    {
    }
}
