namespace CYRIBEX.TransitAgent.Security.HttpMessageSignature;

/// <summary>
/// Интерфейс структуры для заполнения поля http сообщения
/// </summary>
public interface IStructuredField
{
    /// <summary>
    /// Возвращает заголовок HTTP сообщения
    /// </summary>
    public string HeaderName { get; }
    
    /// <summary>
    /// Возвращает структурированное значение HTTP сообщения
    /// </summary>
    /// <returns>Структурированное значение</returns>
    public string GetHeaderValue();
}
