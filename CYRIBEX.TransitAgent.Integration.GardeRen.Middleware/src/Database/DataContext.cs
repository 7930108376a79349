/*
 * Declares the GardeRen adapter's tables on top of AdapterDbContextBase. It gives the base class
 * the schema name and lets each entity describe its own table, indexes and relations through its
 * static CreateModel.
 */
using CYRIBEX.TransitAgent.Adapter.Database;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using Microsoft.EntityFrameworkCore;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database
{
    /// <summary>
    /// The adapter's tables, kept in the PostgreSQL schema "garderen".
    /// </summary>
    public class DataContext : AdapterDbContextBase
    {
        public DataContext() : base(null)
        {
        }

        public DataContext(string? connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// The base class receives this value as this context's schema name.
        /// </summary>
        protected override string Schema => "garderen";

        /// <summary>
        /// DbContext assigns these public, settable DbSet properties itself when it is constructed,
        /// so default! only silences the nullable warning.
        /// </summary>
        public DbSet<UserEntity> Users { get; set; } = default!;
        public DbSet<OrganizationCredentialsEntity> OrganizationCredentials { get; set; } = default!;
        public DbSet<RequestMessageEntity> RequestMessages { get; set; } = default!;
        public DbSet<ResponseMessageEntity> ResponseMessages { get; set; } = default!;
        public DbSet<RequestEventEntity> RequestEvents { get; set; } = default!;
        public DbSet<RequestMessageStatusHistoryEventEntity> RequestMessageStatusHistory { get; set; } = default!;
        public DbSet<RequestMessageSignEntity> RequestMessageSigns { get; set; } = default!;
        public DbSet<StatusRequestEntity> StatusRequests { get; set; } = default!;

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base model is built first, then each entity adds its own mapping. A new entity
            // needs its CreateModel call here for its table, indexes and relations to apply.
            base.OnModelCreating(modelBuilder);
            UserEntity.CreateModel(modelBuilder);
            OrganizationCredentialsEntity.CreateModel(modelBuilder);
            RequestMessageEntity.CreateModel(modelBuilder);
            ResponseMessageEntity.CreateModel(modelBuilder);
            RequestEventEntity.CreateModel(modelBuilder);
            RequestMessageStatusHistoryEventEntity.CreateModel(modelBuilder);
            RequestMessageSignEntity.CreateModel(modelBuilder);
            StatusRequestEntity.CreateModel(modelBuilder);
        }
    }
}
