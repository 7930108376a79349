/*
 * Maps the adapter's entities into its own database schema through AdapterDbContextBase.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Middleware.Database;

/// <summary>
/// The adapter's tables, kept in the PostgreSQL schema "raiffeisen".
/// </summary>
public class DataContext : AdapterDbContextBase
{
    /// <summary>
    /// A public parameterless constructor lets EF Core design-time tools create the context without
    /// a connection string.
    /// </summary>
    public DataContext() : base(null)
    {
    }

    public DataContext(string? connectionString) : base(connectionString)
    {
    }

    protected override string Schema => "raiffeisen";

    /// <summary>
    /// EF Core assigns DbSet properties when the context is built, so default! only quiets the
    /// nullable warning.
    /// </summary>
    public DbSet<UserEntity> Users { get; set; } = default!;
    public DbSet<OrganizationCredentialsEntity> OrganizationCredentials { get; set; } = default!;
    public DbSet<RequestMessageEntity> RequestMessages { get; set; } = default!;
    public DbSet<ResponseMessageEntity> ResponseMessages { get; set; } = default!;
    public DbSet<RequestEventEntity> RequestEvents { get; set; } = default!;
    public DbSet<RequestMessageStatusHistoryEventEntity> RequestMessageStatusHistory { get; set; } = default!;
    public DbSet<StatusRequestEntity> StatusRequests { get; set; } = default!;
    public DbSet<ChildStatusRequestEntity> ChildStatusRequests { get; set; } = default!;

    /// <summary>
    /// The base model comes first, then each entity configures its own table; adding an entity
    /// means adding its CreateModel call here as well.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        UserEntity.CreateModel(modelBuilder);
        OrganizationCredentialsEntity.CreateModel(modelBuilder);
        RequestMessageEntity.CreateModel(modelBuilder);
        ResponseMessageEntity.CreateModel(modelBuilder);
        RequestEventEntity.CreateModel(modelBuilder);
        RequestMessageStatusHistoryEventEntity.CreateModel(modelBuilder);
        StatusRequestEntity.CreateModel(modelBuilder);
        ChildStatusRequestEntity.CreateModel(modelBuilder);
    }
}
