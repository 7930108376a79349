/*
 * Maps one key/value setting to the "config" table for Entity Framework Core, with Key as the
 * primary key. CreateModel must be applied to the model builder to set the table name and index,
 * and Map turns one settings-map entry into an entity.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace CYRIBEX.TransitAgent.Adapter.Database.Entities
{
    /// <summary>
    /// Конфигурационный параметр.
    /// </summary>
    public class ConfigPropertyEntity
    {
        [Key]
        public string? Key { get; set; }

        public string? Value { get; set; }
        
        
        /// <summary>
        /// Создать модель таблицы.
        /// </summary>
        /// <param name="modelBuilder"></param>
        public static void CreateModel(ModelBuilder modelBuilder)
        {
            var builder = modelBuilder.Entity<ConfigPropertyEntity>();
            builder.ToTable("config");

            // Adds an index on the key column, which is also the primary key.
            builder.HasIndex(e => e.Key);
        }

        public static ConfigPropertyEntity Map(KeyValuePair<string, string> valuePair)
        {
            return new ConfigPropertyEntity()
            {
                Key = valuePair.Key,
                Value = valuePair.Value,
            };
        }
    }
}
