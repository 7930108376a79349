namespace CYRIBEX.TransitAgent.Security.Infocrypt 
{
    /// <summary>
    /// The handle ties later context-based requests to this reservation.
    /// </summary>
    internal sealed class InitCtxResponse : InfocryptResponse
    {
        [InfocryptField("ctx_handle")]
        public string CtxHandle { get; set; }
    }
}
