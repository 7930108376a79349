/*
 * Device login credentials; the service rejects any user id outside 1 through 5.
 */
namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    public sealed class InfocryptAuth
    {
        public int UserId { get; set; }

        public string Password { get; set; }
    }
}
