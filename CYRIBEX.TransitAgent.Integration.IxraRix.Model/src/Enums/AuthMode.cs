namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums
{
    /// <summary>
    /// Chooses where requests to the bank are signed.
    /// </summary>
    public enum AuthMode
    {
        /// <summary>
        /// Режим подписания запросов банку на стороне клиента
        /// </summary>
        ClientSigning,

        /// <summary>
        /// Режим подписания запросов банку на стороне сервера
        /// </summary>
        ServerSigning,
        /// <summary>
        /// The name the adapter's services use for server-side signing; the same value.
        /// </summary>
        ServerSide = ServerSigning
    }
}
