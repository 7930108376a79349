/*
 * Response wrapper holding the adapter's users as a UserResponse array.
 */
namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Auth
{
    public class GetAdapterUsersResponse
    {
        public UserResponse[] Users { get; set; }
    }
}
