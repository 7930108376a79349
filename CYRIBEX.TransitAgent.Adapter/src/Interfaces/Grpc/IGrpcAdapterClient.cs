namespace CYRIBEX.TransitAgent.Adapter.Interfaces.Grpc
{
    /// <summary>
    /// Client used to push this adapter's data to the gateway.
    /// </summary>
    public interface IGrpcAdapterClient
    {
        /// <summary>
        /// Отправить настройки на шлюз.
        /// </summary>
        Task SendAdapterInfoToGatewayAsync(CancellationToken cancellationToken = default);
    }
}
