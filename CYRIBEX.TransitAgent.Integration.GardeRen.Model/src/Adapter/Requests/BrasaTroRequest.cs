using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter.Requests;

/// <summary>
/// Базовая модель для приема сообщения из BrasaTro
/// </summary>
public class BrasaTroRequest
{
    /// <summary>
    /// Тип принимаемого сообщения
    /// </summary>
    public BrasaTroRequestType Type { get; set; }

    /// <summary>
    /// Контент принимаемого сообщения
    /// </summary>
    public byte[] Content { get; set; }

    /// <summary>
    /// Конвертирует контент сообщения в указанную модель
    /// </summary>
    /// <typeparam name="T">Модель для конвертации</typeparam>
    /// <returns>Объект модели</returns>
    public T ConvertContent<T>() where T : class, new()
        => Content?.ToModel<T>();
}
