using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter;

/// <summary>
/// Сообщение, отправляемое из адаптера в основной сервис.
/// </summary>
public class SberbankExchangeMessage
{
  /// <summary>
  /// Envelope the adapter sends to the main service. The type defaults to UnknownType when it is
  /// not set.
  /// </summary>
  public string? DocumentNumber { get; set; }
  
  public SberbankMessageType MessageType { get; set; } = SberbankMessageType.UnknownType;
  
  public string? UserHash { get; set; }
  
  /// <summary>
  /// Raw payload bytes; how they are read depends on MessageType.
  /// </summary>
  public byte[]? MessageContent { get; set; }
}
