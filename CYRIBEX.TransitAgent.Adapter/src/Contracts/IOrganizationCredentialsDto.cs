namespace CYRIBEX.TransitAgent.Adapter.Contracts
{
    /// <summary>
    /// Client credentials as exchanged with the settings page; the secret travels in this contract
    /// as well.
    /// </summary>
    public interface IOrganizationCredentialsDto
    {
        /// <summary>
        /// Идентификатор клиента.
        /// </summary>
        string? ClientId { get; set; }

        /// <summary>
        /// Секрет клиента.
        /// </summary>
        string? ClientSecret { get; set; }

        /// <summary>
        /// Описание клиента.
        /// </summary>
        string? Description { get; set; }
    }
}
