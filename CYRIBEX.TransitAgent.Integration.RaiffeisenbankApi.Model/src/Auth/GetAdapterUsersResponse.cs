/*
 * Holds the adapter users returned in one response, each with a client id, user hash, contact
 * fields and the days left on their token.
 */
namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Auth
{
    public class GetAdapterUsersResponse
    {
        public UserResponse[] Users { get; set; }
    }

    public class UserResponse
    {
        public string ClientId { get; set; }

        public string UserHash { get; set; }

        public string MiddleName { get; set; }

        public string Nickname { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays distinct from zero days.
        /// </summary>
        public int? TokenRemainingDays { get; set; }
    }
}
