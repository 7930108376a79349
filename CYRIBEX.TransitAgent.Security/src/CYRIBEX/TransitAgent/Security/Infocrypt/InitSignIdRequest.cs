namespace CYRIBEX.TransitAgent.Security.Infocrypt 
{
    /// <summary>
    /// Starts a fresh signing operation in the current sid2 session before SET_SIGN_DATA_ID.
    /// </summary>
    internal sealed class InitSignIdRequest : InfocryptRequest
    {
        public override string QueryId => "INIT_SIGN_ID";
    }
}
