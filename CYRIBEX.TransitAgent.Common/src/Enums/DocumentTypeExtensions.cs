using System;
using System.Collections.Generic;

namespace CYRIBEX.TransitAgent.Common.Enums;

/// <summary>
/// Расширения для <see cref="DocumentType" />
/// </summary>
public static class DocumentTypeExtensions
{
    /// <summary>
    /// Платежные документы
    /// </summary>
    public static readonly IReadOnlyCollection<DocumentType> PaymentDocumentTypes = new[]
    {
        DocumentType.PaymentRegular,
        DocumentType.PaymentCurrency,
        DocumentType.PaymentRsts,
        DocumentType.PaymentCurrencySell,
        DocumentType.PaymentCurrencyBuy,
        DocumentType.PaymentCurrencyConversion
    };

    /// <summary>
    /// Платежные документы
    /// </summary>
    public static readonly DocumentType?[] PaymentDocumentTypesNullable =
    {
        DocumentType.PaymentRegular,
        DocumentType.PaymentCurrency,
        DocumentType.PaymentRsts,
        DocumentType.PaymentCurrencySell,
        DocumentType.PaymentCurrencyBuy,
        DocumentType.PaymentCurrencyConversion
    };

    /// <summary>
    /// Входит ли в список платежных документов
    /// </summary>
    public static bool IsPayment(this DocumentType documentType) =>
        PaymentDocumentTypes.Contains(documentType);

    /// <summary>
    /// Преобразует <see cref="DocumentType" /> в <see cref="PaymentType" />
    /// </summary>
    public static PaymentType? ToPaymentType(this DocumentType documentType) =>
        documentType switch
        {
            DocumentType.PaymentRegular => PaymentType.Regular,
            DocumentType.PaymentCurrency => PaymentType.Currency,
            DocumentType.PaymentRsts => PaymentType.Rsts,
            DocumentType.PaymentCurrencySell => PaymentType.CurrencySell,
            DocumentType.PaymentCurrencyBuy => PaymentType.CurrencyBuy,
            DocumentType.PaymentCurrencyConversion => PaymentType.CurrencyConversion,
            _ => null
        };

    /// <summary>
    /// Преобразует <see cref="PaymentType" /> в <see cref="DocumentType" />
    /// </summary>
    public static DocumentType ToDocumentType(this PaymentType paymentType) =>
        paymentType switch
        {
            PaymentType.Regular => DocumentType.PaymentRegular,
            PaymentType.Currency => DocumentType.PaymentCurrency,
            PaymentType.Rsts => DocumentType.PaymentRsts,
            PaymentType.CurrencySell => DocumentType.PaymentCurrencySell,
            PaymentType.CurrencyBuy => DocumentType.PaymentCurrencyBuy,
            PaymentType.CurrencyConversion => DocumentType.PaymentCurrencyConversion,
            _ => throw new ArgumentOutOfRangeException(nameof(paymentType), paymentType, null)
        };

    /// <summary>
    /// Описание типа документа
    /// </summary>
    /// <param name="documentType">Тип документа</param>
    public static string Description(this DocumentType documentType)
    {
        // Each DocumentType value with an arm gets a fixed Russian label. An unlisted value throws
        // ArgumentException with no message, so a new enum member needs an arm here before
        // Description is called on it. Several SPFS and SWIFT types are labelled with their
        // message code rather than a phrase; for example, SpfsExchangeRequest gives ED512 and
        // SwiftTrackItem gives MT199. SpfsSwift and SpfsRegistry both show ED503, with different
        // wording. Payment has its own label but is not in PaymentDocumentTypes, so IsPayment
        // returns false for it. The receiver type decides whether this overload or the
        // DocumentStatus or CashManagementInfoType Description is called.
        return documentType switch
        {
            DocumentType.All => "Все типы",
            DocumentType.Statement => "Выписка",
            DocumentType.Receipt => "Справка по счёту",
            DocumentType.StatementRequest => "Запрос выписки",
            DocumentType.Payment => "Платежное поручение",
            DocumentType.PaymentRegular => "Рублёвое платёжное поручение",
            DocumentType.PaymentCurrency => "Валютный перевод",
            DocumentType.PaymentRsts => "РСТС",
            DocumentType.PaymentCurrencySell => "Продажа валюты",
            DocumentType.PaymentCurrencyBuy => "Покупка валюты",
            DocumentType.PaymentCurrencyConversion => "Конверсия валюты",
            DocumentType.PaymentStatusRequest => "Запрос статуса платежного поручения",
            DocumentType.PaymentStatus => "Статус платежного поручения",
            DocumentType.BankLetter => "Банковское письмо",
            DocumentType.BankLetterStatus => "Статус банковского письма",
            DocumentType.BankLetterRequest => "Запрос банковских писем",
            DocumentType.Deposit => "Депозит",
            DocumentType.Svo => "СВО",
            DocumentType.SvoStatus => "Статус СВО",
            DocumentType.Spd => "СПД",
            DocumentType.SpdStatus => "Статус СПД",
            DocumentType.AttachmentUpload => "Вложения загрузки",
            DocumentType.CurrencyContract => "Валютный контракт",
            DocumentType.Payroll => "Зарплатная ведомость",
            DocumentType.Notice => "Уведомление",
            DocumentType.BankControlStatementInfo => "Информация о регистрации контракта",
            DocumentType.BankControlStatement => "Ведомость банковского контроля",
            DocumentType.SpfsSwift => "SWIFT (ED503)",
            DocumentType.SpfsFreeFormat => "СПФС свободный формат (ED501)",
            DocumentType.CurrencyContractStatus => "Статус валютного контракта",
            DocumentType.SpfsExchangeRequest => "ED512",
            DocumentType.SpfsExchangeResponse => "ED574",
            DocumentType.SwiftTrackItem => "MT199",
            DocumentType.SpfsStatus => "ED201",
            DocumentType.SpfsRegistry => "Реестр СПФС (ED503)",
            DocumentType.SpfsDictionaryRequest => "ED573",
            DocumentType.EmployeeAccount => "Открытие зарплатных счетов",
            DocumentType.EmployeeAccountStatus => "Статус открытия зарплатных счетов",
            DocumentType.SpfsISO => "ED506",
            DocumentType.SpfsSwiftMX => "ED514",
            DocumentType.CertificateRequest => "Запрос сертификата",
            DocumentType.Billing => "Биллинг",
            DocumentType.Revoke => "Отзыв документа",
            DocumentType.RevokeStatus => "Статус отзыва документа",
            DocumentType.DepositPlace => "Заявление на размещение депозита",
            DocumentType.DepositRequest => "Заявления на оферту",
            DocumentType.DepositOffer => "Оферта",
            DocumentType.DepositStatusRequest => "Запрос статуса сделки",
            DocumentType.DepositReportRequest => "Запрос отчета о заключении сделки",
            DocumentType.DepositReport => "Отчет о заключении сделки",
            DocumentType.DepositStatus => "Статус депозита",
            DocumentType.DepositRefund => "Заявление на возврат депозита",
            DocumentType.DepositChangeDetail => "Изменение реквизитов депозита",
            DocumentType.DepositRefill => "Пополнение депозита",
            DocumentType.Dismissal => "Открепление сотрудника от зарплатного проекта",
            DocumentType.DismissalStatus => "Статус открепления сотрудника от зарплатного проекта",
            DocumentType.BankLetterResponse => "Ответ на запрос писем из банка",
            DocumentType.PaymentDocumentsRequest => "Запрос списка платежных документов",
            DocumentType.PaymentDocuments => "Список платежных документов",
            DocumentType.RecordId => "Внешний идентификатор документа",
            DocumentType.BankStatementRequest => "Запрос банковской выписки",
            DocumentType.AttachmentTransit => "Транзитное вложение",
            DocumentType.LetterFromBank => "Письмо из банка",
            DocumentType.ResultOfDistributingPaymentOrder => "Результат распределения платежного поручения",
            DocumentType.EmployeeRegister => "Реестр сотрудников",
            DocumentType.CurrencyContractRequest => "Запрос по валютному контракту",
            DocumentType.BankMessageLegalInq => "Запрос подтверждающих документов (138-И)",
            DocumentType.CurrencyOperations => "Сведения о валютных операциях",
            DocumentType.InternalControlList => "Ведомость внутреннего контроля",
            _ => throw new ArgumentException()
        };
    }
}
