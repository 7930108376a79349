/*
 * Creates a unit of work from the config, migrates, runs the action, then encrypts the config's
 * database password. An exception from the migration or the action skips that last step.
 */
using CYRIBEX.TransitAgent.Adapter.Configuration;
using CYRIBEX.TransitAgent.Adapter.Database;

namespace CYRIBEX.TransitAgent.Adapter.Helpers
{
    public static class DbHelper
    {
        public static async Task ExecuteAsync(
            IConfigBase config,
            Func<IConfigBase, IConfigUnitOfWork> configUnitOfWorkFactory,
            Func<IConfigUnitOfWork, Task> action)
        {
            using var unitOfWork = configUnitOfWorkFactory(config);

            // Миграция должна выполняться до декодирования хешей
            await unitOfWork.MigrateAsync();
            await action(unitOfWork);
            config.EncryptDbPassword();
        }
    }
}
