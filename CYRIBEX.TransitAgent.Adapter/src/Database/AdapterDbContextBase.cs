using CYRIBEX.TransitAgent.Adapter.Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Adapter.Database
{
    /// <summary>
    /// PostgreSQL context of one program. All programs share one database, so each keeps its tables, the "config"
    /// table among them, and its migrations history in its own schema. A null connection string is for design time
    /// (dotnet ef migrations add).
    /// </summary>
    public abstract class AdapterDbContextBase : DbContext
    {
        private readonly string? _connectionString;

        protected AdapterDbContextBase(string? connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// The program's schema.
        /// </summary>
        protected abstract string Schema { get; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (optionsBuilder.IsConfigured)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_connectionString))
            {
                optionsBuilder.UseNpgsql(o => o.MigrationsHistoryTable("__EFMigrationsHistory", Schema));
            }
            else
            {
                optionsBuilder.UseNpgsql(_connectionString, o => o.MigrationsHistoryTable("__EFMigrationsHistory", Schema));
            }
        }

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            // The programs keep local times (DateTime.Now); they are stored as they are.
            configurationBuilder.Properties<DateTime>().HaveColumnType("timestamp without time zone");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema(Schema);
            ConfigPropertyEntity.CreateModel(modelBuilder);
        }
    }
}
