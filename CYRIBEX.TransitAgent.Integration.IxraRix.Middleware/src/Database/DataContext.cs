/*
 * EF Core context for the adapter's tables, all in one schema set by the Schema override. Each
 * DbSet property calls Set<T>() on every access. OnModelCreating builds the base model first, then
 * lets each entity add its table name, indexes, conversions and relations.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.IxraRix.Middleware.Database;

/// <summary>
/// The IxraRix adapter's tables, in the schema "ixrarix".
/// </summary>
public class DataContext : AdapterDbContextBase
{
    /// <summary>
    /// Design time (dotnet ef): no connection string.
    /// </summary>
    public DataContext() : base(null)
    {
    }

    /// <summary>
    /// Null is accepted; the design-time constructor passes it.
    /// </summary>
    public DataContext(string? connectionString) : base(connectionString)
    {
    }

    /// <summary>
    /// Must match the schema used in the migrations; changing only this value points the model at
    /// tables that do not exist.
    /// </summary>
    protected override string Schema => "ixrarix";

    public DbSet<UserEntity> Users => Set<UserEntity>();
    public DbSet<OrganizationCredentialsEntity> OrganizationCredentials => Set<OrganizationCredentialsEntity>();
    public DbSet<RequestMessageEntity> RequestMessages => Set<RequestMessageEntity>();
    public DbSet<ResponseMessageEntity> ResponseMessages => Set<ResponseMessageEntity>();
    public DbSet<RequestMessageStatusHistoryEventEntity> RequestMessageStatusHistory => Set<RequestMessageStatusHistoryEventEntity>();
    public DbSet<RequestEventEntity> RequestEvents => Set<RequestEventEntity>();
    public DbSet<StatusRequestEntity> StatusRequests => Set<StatusRequestEntity>();

    /// <summary>
    /// Every entity needs its CreateModel call here, or it keeps only EF Core's conventional
    /// mapping.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        OrganizationCredentialsEntity.CreateModel(modelBuilder);
        UserEntity.CreateModel(modelBuilder);
        RequestMessageEntity.CreateModel(modelBuilder);
        ResponseMessageEntity.CreateModel(modelBuilder);
        RequestMessageStatusHistoryEventEntity.CreateModel(modelBuilder);
        RequestEventEntity.CreateModel(modelBuilder);
        StatusRequestEntity.CreateModel(modelBuilder);
    }
}
