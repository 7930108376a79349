namespace CYRIBEX.TransitAgent.Adapter.Database.Entities
{
    /// <summary>
    /// Stored form of client credentials, constrained by the credentials unit of work.
    /// </summary>
    public interface IOrganizationCredentialsEntity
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
