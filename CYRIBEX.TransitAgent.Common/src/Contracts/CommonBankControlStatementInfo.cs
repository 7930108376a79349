namespace CYRIBEX.TransitAgent.Common.Contracts;

/// <summary>
/// Информация о валютных контрактах
/// </summary>
public class CommonBankControlStatementInfo
{
    /// <summary>
    /// Уникальный номер валютного контракта
    /// </summary>
    public string UniqueContractNumber { get; set; }

    /// <summary>
    /// Тип сообщения
    /// </summary>
    public BankControlStatementInfoType Type { get; set; }

    /// <summary>
    /// Номер контракта
    /// </summary>
    public string ContractNumber { get; set; }

    /// <summary>
    /// Дата контракта
    /// </summary>
    public DateTime ContractDate { get; set; }

    /// <summary>
    /// Сумма в контракте
    /// </summary>
    public decimal ContractAmt { get; set; }

    /// <summary>
    /// Код валюты контракта
    /// </summary>
    public string Currency { get; set; }

    /// <summary>
    /// Дата ведомости
    /// </summary>
    public DateTime BankMessageDate { get; set; }

    /// <summary>
    /// Внутренний номер ведомости
    /// </summary>
    public string BankMessageId { get; set; }
}
