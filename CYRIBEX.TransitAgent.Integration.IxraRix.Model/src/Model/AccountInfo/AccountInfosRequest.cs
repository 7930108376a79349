/*
 * Requests account data for the given client ids, optionally with full client requisites.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.AccountInfo
{
    public class AccountInfosRequest
    {
        public long[] ClientIds { get; set; }
        public bool FullClientRequisitesRequired { get; set; }
    }
}
