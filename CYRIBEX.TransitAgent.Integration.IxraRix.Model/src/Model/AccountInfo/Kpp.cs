/*
 * One Kpp value, flagged when it is the client's main one.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Model.AccountInfo
{
    public class Kpp
    {
        public bool IsMain { get; set; }
        public string Value { get; set; }
    }
}
