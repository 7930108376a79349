using System.Collections.Concurrent;

namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    /// <summary>
    /// sid2 is the session id that addresses all later commands.
    /// </summary>
    internal sealed class LoginResponse : InfocryptResponse
    {
        [InfocryptField("sid2")]
        public string Sid { get; set; }
    }
}
