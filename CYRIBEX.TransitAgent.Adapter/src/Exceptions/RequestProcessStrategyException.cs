namespace CYRIBEX.TransitAgent.Adapter.Exceptions;

/// <summary>
/// Исключение стратегии обработки запроса
/// </summary>
public class RequestProcessStrategyException : AdapterException
{
    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="message">Описание ошибки</param>
    /// <param name="code">Код ошибки</param>
    public RequestProcessStrategyException(string message, string code = null) : base(message, code)
    {
    }
}
