using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter.Requests;

/// <summary>
/// Модель для запроса статуса обработки сообщения в T-банк
/// </summary>
public class MessageStatusRequestContent : MessageStatusRequestContentBase<BrasaTroMessageType>
{
    /// <summary>
    /// Код API сервиса
    /// </summary>
    public string ApiId { get; set; }

    /// <summary>
    /// ID платежей, вошедших в реестр
    /// </summary>
    public string[] PaymentsInRegistry { get; set; }
}
