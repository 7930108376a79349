/*
 * Response listing clients, each with its own accounts and requisites.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.AccountInfo
{
    public class AccountInfoResponse
    {
        public Client[] Clients { get; set; }
    }
}
