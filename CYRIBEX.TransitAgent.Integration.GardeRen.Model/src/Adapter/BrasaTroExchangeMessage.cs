using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter;

/// <summary>
/// Данные для формирования сообщения
/// </summary>
public class BrasaTroExchangeMessage
{
    /// <summary>
    /// Номер документа
    /// </summary>
    public string DocumentNumber { get; set; }

    /// <summary>
    /// Тип сообщения
    /// </summary>
    public BrasaTroMessageType MessageType { get; set; }

    /// <summary>
    /// USERHASH для T-банка
    /// </summary>
    public string UserHash { get; set; }

    /// <summary>
    /// Контент сообщения в xml формате
    /// </summary>
    public byte[] MessageContent { get; set; }

    /// <summary>
    /// Подписанты
    /// </summary>
    public ICollection<BrasaTroDocumentSign> DocumentSigns { get; set; }
}
