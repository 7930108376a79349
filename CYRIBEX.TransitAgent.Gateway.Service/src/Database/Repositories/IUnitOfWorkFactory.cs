namespace CYRIBEX.TransitAgent.Gateway.Database.Repositories;

/// <summary>
/// Создаёт единицы работы на строке подключения из настроек.
/// </summary>
public interface IUnitOfWorkFactory
{
    IUnitOfWork Create();
}
