namespace CYRIBEX.TransitAgent.Common.Enums;

/// <summary>
/// Хелпер для стандартных действий с DocumentCategory
/// </summary>
public static class CategoryHelper
{
    /// <summary>
    /// Возвращает категорию документа по его типу
    /// </summary>
    /// <param name="type">Тип документа, входящего документа</param>
    public static DocumentCategory MapToCategory(this DocumentType type)
        => type switch
        {
            DocumentType.StatementRequest or DocumentType.Statement or DocumentType.Receipt =>
                DocumentCategory.CAMT,
            DocumentType.Svo
                or DocumentType.Spd
                or DocumentType.PaymentRegular
                or DocumentType.PaymentCurrency
                or DocumentType.PaymentRsts
                or DocumentType.PaymentCurrencySell
                or DocumentType.PaymentCurrencyBuy
                or DocumentType.PaymentCurrencyConversion => DocumentCategory.PAYMENT,
            DocumentType.BankLetter => DocumentCategory.BANKLETTER,
            DocumentType.Deposit => DocumentCategory.DEPOSIT,
            DocumentType.SpfsSwift or DocumentType.SpfsFreeFormat
                or DocumentType.SpfsExchangeRequest or DocumentType.SpfsDictionaryRequest
                or DocumentType.SpfsISO or DocumentType.SpfsSwiftMX => DocumentCategory.SPFS,
            _ => DocumentCategory.GENERIC
        };
}
