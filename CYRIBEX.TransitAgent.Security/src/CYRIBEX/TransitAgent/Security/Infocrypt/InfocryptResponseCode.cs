namespace CYRIBEX.TransitAgent.Security.Infocrypt;

/// <summary>
/// Enum кодов ответов от Инфокрипт
/// </summary>
internal enum InfocryptResponseCode
{
    /// <summary>
    /// Ошибка выполнения функции. Подробности ошибки передаются в байтах, следующих за кодом ответа.
    /// </summary>
    FUNCTION_FAILED = 0x00,
    /// <summary>
    /// Функция выполнена без ошибок.
    /// </summary>
    OK = 0x01,
    /// <summary>
    /// Неверный идентификатор сессии.
    /// </summary>
    INVALID_SID = 0x5A
}
