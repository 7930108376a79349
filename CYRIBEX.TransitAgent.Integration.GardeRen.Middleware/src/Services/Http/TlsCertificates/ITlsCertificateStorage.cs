namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.TlsCertificates
{
    /// <summary>
    /// Call InitializeFromDbAsync before lookups. A lookup may still return null when neither an
    /// organisation nor a default certificate exists.
    /// </summary>
    public interface ITlsCertificateStorage
    {
        /// <summary>
        /// Инициализировать хранилище данными из базы.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены выполнения задачи.</param>
        Task InitializeFromDbAsync(
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Получить сертификат или сертификат по умолчанию.
        /// </summary>
        /// <param name="credId">Идентификатор учётных данных организации.</param>
        /// <returns>Сертификат.</returns>
        ClientTlsCertificate? GetCertificateOrDefault(long credId);
    }
}
