/*
 * One user entry: client id, head client id and user hash, all strings.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Auth
{
    public class UserResponse
    {
        public string ClientId { get; set; }
        public string HeadClientId { get; set; }
        public string UserHash { get; set; }
    }
}
