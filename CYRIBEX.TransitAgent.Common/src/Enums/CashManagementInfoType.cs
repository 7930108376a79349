using System;

namespace CYRIBEX.TransitAgent.Common.Enums;

/// <summary>
/// Типы входящих документов CAMT
/// Ordinal values; add new members only at the end.
/// </summary>
public enum CashManagementInfoType
{
    /// <summary>
    /// Выписка
    /// </summary>
    Statement,

    /// <summary>
    /// Справка по счёту
    /// </summary>
    AccountReport,

    /// <summary>
    /// Запрос выписки
    /// </summary>
    StatementRequest,

    /// <summary>
    /// Файл СВИФТ
    /// </summary>
    Swift
}

/// <summary>
/// Расширения для <see cref="CashManagementInfoType" />
/// </summary>
public static class CashManagementInfoTypeExtension
{
    /// <summary>
    /// Описание типа входящего документа
    /// </summary>
    /// <param name="camtType">Тип входящего документа</param>
    /// <returns>Описание типа входящего документа</returns>
    public static string Description(this CashManagementInfoType camtType)
    {
        // Values outside the four members throw instead of returning text, so a new member needs
        // its own case here.
        return camtType switch
        {
            CashManagementInfoType.Statement => "Выписка",
            CashManagementInfoType.AccountReport => "Справка по счету",
            CashManagementInfoType.StatementRequest => "Запрос выписки",
            CashManagementInfoType.Swift => "Swift",
            _ => throw new ArgumentException()
        };
    }
}
