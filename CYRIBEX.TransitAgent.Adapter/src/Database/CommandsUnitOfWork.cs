/*
 * Base unit of work over an EF Core context that runs a raw SQL command on the context's own
 * connection and reads the first column of the first row as an int. Derived classes must set
 * _context before ExecuteSqlAsync runs, and must implement GetMessagesQueueSizeAsync.
 */
using Microsoft.EntityFrameworkCore;
using Serilog;
using System.Data;
using System.Data.Common;

namespace CYRIBEX.TransitAgent.Adapter.Database
{
    public abstract class CommandsUnitOfWork<TDataContext> : ICommandsUnitOfWork
        where TDataContext : DbContext
    {
        protected TDataContext _context;

        public async Task<int> ExecuteSqlAsync(string sql, CancellationToken cancellationToken = default)
        {
            DbConnection connection = null;
            var opened = false;

            try
            {
                connection = _context.Database.GetDbConnection();
                
                await using var command = connection.CreateCommand();
                
                command.CommandText = sql;

                // The context may already hold an open connection. It is opened only when needed,
                // and closed in finally only when opened here.
                if (connection.State != ConnectionState.Open)
                {
                    await connection.OpenAsync(cancellationToken);
                    opened = true;
                }

                // The reader and command are declared inside the try block, so they are disposed
                // when that block ends, before finally closes the connection.
                await using var reader = await command.ExecuteReaderAsync(cancellationToken);

                await reader.ReadAsync(cancellationToken);
                
                // The value is read as text: 42 gives "42" and parses to 42, while DBNull gives ""
                // and a fraction such as 4.5 fails to parse, so both of these return 0.
                if (int.TryParse(reader.GetValue(0).ToString(), out var count))
                    return count;

                return 0;
            }
            catch (Exception ex)
            {
                // With no row, GetValue throws and ends up here too, so a result of 0 can mean
                // either a zero count or a failure.
                Log.Error(ex, ex.Message);

                return 0;
            }
            finally
            {
                if (opened && connection.State == ConnectionState.Open)
                {
                    await connection.CloseAsync();
                }
            }
        }
        
        public abstract Task<int> GetMessagesQueueSizeAsync(CancellationToken cancellationToken = default);
    }
}
