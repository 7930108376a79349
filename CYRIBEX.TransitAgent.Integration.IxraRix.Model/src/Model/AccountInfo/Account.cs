/*
 * Client account: number, Bic, currency, and an account group id with its group name.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.AccountInfo
{
    public class Account
    {
        public string Number { get; set; }
        public string Bic { get; set; }
        public string Currency { get; set; }
        public long AccountGroup { get; set; }
        public string GroupName { get; set; }
    }
}
