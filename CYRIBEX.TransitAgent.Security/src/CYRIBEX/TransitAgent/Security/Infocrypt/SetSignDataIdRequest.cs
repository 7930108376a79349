namespace CYRIBEX.TransitAgent.Security.Infocrypt 
{
    /// <summary>
    /// Sends the whole Base64 data in a single block, with no context handle.
    /// </summary>
    internal sealed class SetSignDataIdRequest : InfocryptRequest
    {
        public override string QueryId => "SET_SIGN_DATA_ID";

        [InfocryptField("data")]
        public string Base64Data { get; set; }
    }
}
