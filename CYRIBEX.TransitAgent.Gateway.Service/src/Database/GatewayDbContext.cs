/*
 * Maps the gateway's routes, inbox and outbox messages and config properties into the PostgreSQL
 * schema named by SCHEMA, for use through UnitOfWork and the dotnet-ef tools. The connection
 * string given to the constructor is read only in OnConfiguring.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using CYRIBEX.TransitAgent.Gateway.Database.Entities;

namespace CYRIBEX.TransitAgent.Gateway.Database;

/// <summary>
/// База данных шлюза: маршруты, входящие и исходящие сообщения и настройки, в своей схеме.
/// </summary>
public class GatewayDbContext : DbContext
{
    public const string SCHEMA = "gateway";

    private readonly string? _connectionString;

    /// <summary>
    /// Used by the dotnet-ef tool to build migrations.
    /// </summary>
    public GatewayDbContext()
    {
    }

    public GatewayDbContext(string? connectionString)
    {
        _connectionString = connectionString;
    }

    public DbSet<RouteEntity> Routes => Set<RouteEntity>();

    public DbSet<InboxMessageEntity> InboxMessages => Set<InboxMessageEntity>();

    public DbSet<OutboxMessageEntity> OutboxMessages => Set<OutboxMessageEntity>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        // Putting the migrations history table in this schema keeps this context's migration
        // record apart from that of any other context in the same database.
        optionsBuilder.UseNpgsql(_connectionString,
            options => options.MigrationsHistoryTable(HistoryRepository.DefaultTableName, SCHEMA));
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // This is set first so that every table configured below lands in the gateway schema,
        // including the config table from ConfigPropertyEntity.
        modelBuilder.HasDefaultSchema(SCHEMA);

        ConfigPropertyEntity.CreateModel(modelBuilder);
        modelBuilder.Entity<RouteEntity>().ToTable("routes");
        modelBuilder.Entity<InboxMessageEntity>().ToTable("inbox_messages");
        modelBuilder.Entity<OutboxMessageEntity>().ToTable("outbox_messages");
    }
}
