namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    /// <summary>
    /// Both fields are sent as raw text without URL-encoding, so a pin containing '&amp;' or '='
    /// would corrupt the request body.
    /// </summary>
    internal sealed class LoginRequest : InfocryptRequest
    {
        public override string QueryId => "LOGIN";

        [InfocryptField("user")]
        public string UserId { get; set; }
        
        [InfocryptField("pin")]
        public string Pin { get; set; }
    }
}
