/*
 * Shape of the adapter-users response. It holds a nullable array in which each user pairs a hash
 * with CustId, Login and RemoteUser.
 */
namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model.Auth
{
    public class GetAdapterUsersResponse
    {
        public UserResponse[]? Users { get; set; }
    }

    public class UserResponse
    {
        public string? UserHash { get; set; }
        public int CustId { get; set; }
        public string? Login { get; set; }
        public string? RemoteUser { get; set; }
    }
}
