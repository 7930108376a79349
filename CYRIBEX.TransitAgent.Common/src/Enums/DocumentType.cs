/*
 * Lists document kinds as an int-backed enum. No member sets a value, so each number comes only
 * from the member's position: All is 0 and the last member, InternalControlList, is 68. Each
 * member carries a RussianName attribute with its label, and Receipt and Payment also carry
 * Obsolete, which is why System is imported. Inserting, removing or reordering members shifts
 * every later number.
 */
using CYRIBEX.TransitAgent.Common.Attributes;

using System;

namespace CYRIBEX.TransitAgent.Common.Enums
{
    /// <summary>
    /// The values run one by one and no Flags attribute is applied, so a value names exactly one
    /// kind. All, at 0, is also default(DocumentType), so a field that was never set reads as All.
    /// </summary>
    public enum DocumentType
    {
        /// <summary>
        /// Ordinals start at 0 with All; new members must go at the end to keep stored values.
        /// </summary>
        [RussianName("Все")]
        All,

        [RussianName("Выписка")]
        Statement,

        /// <summary>
        /// Kept for stored data; statements and receipts are told apart by cash management type.
        /// </summary>
        [Obsolete("Тип для справки есть, но документам присваивается тип Выписка. Разделение выписок и справок происходит по CashManagementType")]
        [RussianName("Справка по счету")]
        Receipt,

        /// <summary>
        /// StatementRequest is 3, while BankStatementRequest near the end of the enum is 60. They
        /// are separate values with separate labels.
        /// </summary>
        [RussianName("Запрос выписки")]
        StatementRequest,

        /// <summary>
        /// Legacy umbrella value; new code uses the Payment* subtypes at the end of the enum.
        /// </summary>
        [Obsolete("Используйте один из подтипов: PaymentRegular, PaymentCurrency, PaymentRsts, PaymentCurrencySell, PaymentCurrencyBuy, PaymentCurrencyConversion. Поле остаётся ради исторических данных, пока клиентская миграция не выполнена.")]
        [RussianName("Платежный документ (устаревший)")]
        Payment,

        /// <summary>
        /// PaymentStatusRequest (5) and PaymentStatus (6) sit right after the obsolete Payment (4),
        /// but they carry no Obsolete mark of their own. They stand beside the Payment* subtypes at
        /// 54 to 59.
        /// </summary>
        [RussianName("Запрос статуса платежного поручения")]
        PaymentStatusRequest,

        [RussianName("Статус платежного поручения")]
        PaymentStatus,

        [RussianName("Банковское письмо, Письмо для отмены платежа")]
        BankLetter,

        [RussianName("Статус письма в банк")]
        BankLetterStatus,

        [RussianName("Запрос письма в банк")]
        BankLetterRequest,

        [RussianName("Ответ на запрос писем из банка")]
        BankLetterResponse,

        /// <summary>
        /// Deposit is 11, but the deposit application and status members run from 39 to 43 and the
        /// offer and report members from 48 to 52. Deposit kinds therefore do not form one numeric
        /// range, and a range check between any two of them would miss or take in unrelated kinds.
        /// </summary>
        [RussianName("Депозит")]
        Deposit,

        [RussianName("СВО")]
        Svo,

        /// <summary>
        /// Russian name reads the same as the member name.
        /// </summary>
        [RussianName("SvoStatus")]
        SvoStatus,

        [RussianName("СПД")]
        Spd,

        [RussianName("Статус СПД")]
        SpdStatus,

        [RussianName("Вложения загрузки")]
        AttachmentUpload,

        [RussianName("Валютный контракт (Регистрация, Изменение, Закрытие)")]
        CurrencyContract,

        [RussianName("Зарплатная ведомость")]
        Payroll,

        [RussianName("Уведомление (Запрос уведомлений, Уведомления о зачислении валютных средств)")]
        Notice,

        [RussianName("Информация о регистрации контракта")]
        BankControlStatementInfo,

        [RussianName("Ведомость банковского контроля")]
        BankControlStatement,

        [RussianName("SWIFT (ED503)")]
        SpfsSwift,

        [RussianName("СПФС свободный формат (ED501)")]
        SpfsFreeFormat,

        [RussianName("Статус валютного контракта")]
        CurrencyContractStatus,

        /// <summary>
        /// Several SPFS and SWIFT members use a message code as their label instead of Russian
        /// text, for example SpfsExchangeRequest (25) and SwiftTrackItem (27).
        /// </summary>
        [RussianName("ED512")]
        SpfsExchangeRequest,

        [RussianName("Ответ ED512")]
        SpfsExchangeResponse,

        [RussianName("MT199")]
        SwiftTrackItem,

        [RussianName("ED201")]
        SpfsStatus,

        [RussianName("Реестр СПФС (ED503)")]
        SpfsRegistry,

        [RussianName("ED573")]
        SpfsDictionaryRequest,

        [RussianName("Открытие зарплатных счетов")]
        EmployeeAccount,

        [RussianName("Статус открытия зарплатных счетов")]
        EmployeeAccountStatus,

        [RussianName("ED506")]
        SpfsISO,

        [RussianName("ED514")]
        SpfsSwiftMX,

        [RussianName("Запрос сертификата")]
        CertificateRequest,

        [RussianName("Биллинг")]
        Billing,

        [RussianName("Отзыв документа")]
        Revoke,

        [RussianName("Статус отзыва документа")]
        RevokeStatus,

        [RussianName("Заявление на размещение депозита")]
        DepositPlace,

        [RussianName("Заявление на пополнение депозита")]
        DepositRefill,

        [RussianName("Заявление на возврат депозита")]
        DepositRefund,

        [RussianName("Заявление на изменение реквизитов")]
        DepositChangeDetail,

        [RussianName("Статус депозита")]
        DepositStatus,

        [RussianName("Запрос списка платежных документов")]
        PaymentDocumentsRequest,

        [RussianName("Список платежных документов")]
        PaymentDocuments,

        [RussianName("Открепление сотрудника от зарплатного проекта")]
        Dismissal,

        [RussianName("Статус открепления сотрудника от зарплатного проекта")]
        DismissalStatus,

        [RussianName("Заявление на оферту")]
        DepositRequest,

        [RussianName("Оферта")]
        DepositOffer,

        [RussianName("Запрос статуса сделки")]
        DepositStatusRequest,

        [RussianName("Запрос отчета о заключении сделки")]
        DepositReportRequest,

        [RussianName("Отчет о размещении депозита")]
        DepositReport,

        /// <summary>
        /// RecordId is 53, so the payment subtypes that follow run without a gap from
        /// PaymentRegular at 54 to PaymentCurrencyConversion at 59.
        /// </summary>
        [RussianName("Внешний идентификатор документа")]
        RecordId,

        /// <summary>
        /// These subtypes replace Payment and the obsolete PaymentType enum.
        /// </summary>
        [RussianName("Рублёвое платёжное поручение")]
        PaymentRegular,

        [RussianName("Валютный перевод")]
        PaymentCurrency,

        [RussianName("РСТС")]
        PaymentRsts,

        [RussianName("Продажа валюты")]
        PaymentCurrencySell,

        [RussianName("Покупка валюты")]
        PaymentCurrencyBuy,

        [RussianName("Конверсия валюты")]
        PaymentCurrencyConversion,

        [RussianName("Запрос банковской выписки")]
        BankStatementRequest,

        [RussianName("Транзитное вложение")]
        AttachmentTransit,

        [RussianName("Письмо из банка")]
        LetterFromBank,

        [RussianName("Результат распределения платежного поручения")]
        ResultOfDistributingPaymentOrder,

        [RussianName("Реестр сотрудников")]
        EmployeeRegister,

        [RussianName("Запрос по валютному контракту")]
        CurrencyContractRequest,

        [RussianName("Запрос подтверждающих документов (138-И)")]
        BankMessageLegalInq,

        [RussianName("Сведения о валютных операциях")]
        CurrencyOperations,

        /// <summary>
        /// InternalControlList at 68 is the highest value. Any integer above 68 or below 0 read
        /// from storage still casts to DocumentType without an error, yet names no member.
        /// </summary>
        [RussianName("Ведомость внутреннего контроля")]
        InternalControlList
    }
}
