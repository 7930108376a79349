/*
 * Wraps the array of adapter users returned in one response.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Users;

public class GetAdapterUsersResponse
{
    public UserResponse[] Users { get; set; }
}
