/*
 * Classifies document statuses: fixed lists for membership checks, predicates for error, not-sent
 * and final states, a hint text for error cases, an ordering rank and a Russian display text. The
 * static arrays are built once, in textual order, so ProccessingStatuses and OutStatuses must stay
 * declared above InWorkStatuses, which concatenates them. The lists overlap; for example, DRAFT is
 * in both DoneStatuses and ProccessingStatuses. GetOrderIndex ranks the delivery path from
 * SENDINGTONSD (0) to DONE (12). It gives int.MaxValue to a group led by REJECTED and REFUSED, and
 * -1 to unlisted statuses such as DRAFT, so in an ascending sort those come first.
 */
using System;

namespace CYRIBEX.TransitAgent.Common.Enums;

/// <summary>
/// Расширения для <see cref="DocumentStatus" />
/// </summary>
public static class DocumentStatusExtensions
{
    /// <summary>
    /// Статусы, считающиеся завершёнными
    /// </summary>
    public static readonly DocumentStatus[] DoneStatuses =
    {
        DocumentStatus.DRAFT,
        DocumentStatus.DONE,
        DocumentStatus.NACCEPT,
        DocumentStatus.REJECTED,
        DocumentStatus.DELIVERERR,
        DocumentStatus.REFUSED,
        DocumentStatus.TERMINAL_ERROR,
        DocumentStatus.CONTROL_REJECTED,
        DocumentStatus.ERROR,
        DocumentStatus.TERMINAL_SEND_ERROR
    };

    /// <summary>
    /// Статусы, считающиеся обрабатываемыми
    /// </summary>
    public static readonly DocumentStatus[] ProccessingStatuses =
    {
        DocumentStatus.DRAFT,
        DocumentStatus.IN_SIGN_QUEUE,
        DocumentStatus.UNDER_CONTROL,
        DocumentStatus.IN_SEND_QUEUE,
        DocumentStatus.SENDINGTONSD
    };

    /// <summary>
    /// Статусы, считающиеся исходящими
    /// </summary>
    public static readonly DocumentStatus[] OutStatuses =
    {
        DocumentStatus.SENTTONSD,
        DocumentStatus.SENTTODEST,
        DocumentStatus.DELIVERED,
        DocumentStatus.RECEIVED,
        DocumentStatus.PENDING,
        DocumentStatus.PARTIALLY,
        DocumentStatus.ACCEPTED,
        DocumentStatus.VALID,
        DocumentStatus.ACCEPTEDCHECKED,
        DocumentStatus.ACCEPTEDTOEXEC,
        DocumentStatus.PARTIALLY_DONE
    };

    /// <summary>
    ///  Статусы, считающиеся находящимися в работе
    /// </summary>
    public static readonly DocumentStatus[] InWorkStatuses = ProccessingStatuses.Concat(OutStatuses).ToArray();

    /// <summary>
    /// Статусы, в которых документ помечен к удалению/удалён/будет удален
    /// </summary>
    public static readonly DocumentStatus[] DeleteStatuses =
    {
        DocumentStatus.DELETED,
        DocumentStatus.READY_TO_ARCHIVATE,
        DocumentStatus.READY_TO_DELETE,
        DocumentStatus.ARCHIVATE_FAILED,
        DocumentStatus.DELETE_FAILED
    };

    /// <summary>
    /// Является ли статус ошибочным
    /// </summary>
    public static bool IsErrorStatus(this DocumentStatus status) =>
        new[]
        {
            DocumentStatus.REJECTED,
            DocumentStatus.DELIVERERR,
            DocumentStatus.NACCEPT,
            DocumentStatus.REFUSED,
            DocumentStatus.CONVERT_ERROR,
            DocumentStatus.TERMINAL_ERROR,
            DocumentStatus.TERMINAL_SEND_ERROR,
            DocumentStatus.INCORRECT,
            DocumentStatus.CORRUPTED,
            DocumentStatus.SPFS_CONTROL_REJECTED,
            DocumentStatus.RECEIVED_WITH_ERRORS,
            DocumentStatus.PROCESSING_ERROR
        }.Contains(status);

    /// <summary>
    /// Не был отправлен в банк
    /// </summary>
    public static bool IsNotSentToBank(this DocumentStatus status) =>
        new[]
        {
            DocumentStatus.CONVERT_ERROR,
            DocumentStatus.DRAFT,
            DocumentStatus.SENDINGTONSD,
            DocumentStatus.NACCEPT
        }.Contains(status);

    /// <summary>
    /// Информация об ошибке
    /// </summary>
    public static string? GetErrorHeader(this DocumentStatus status) =>
        status switch
        {
            DocumentStatus.REJECTED or DocumentStatus.DONE or DocumentStatus.ERROR or
                DocumentStatus.DELIVERERR
                or DocumentStatus.REFUSED or DocumentStatus.RECEIVED_WITH_ERRORS
                or DocumentStatus.DEPO_CLOSED or DocumentStatus.UNK_RECEIVED =>
                "В случае вопросов, пожалуйста, обратитесь в банк.",
            DocumentStatus.NACCEPT or DocumentStatus.TERMINAL_ERROR or
                DocumentStatus.TERMINAL_SEND_ERROR or
                DocumentStatus.SPFS_CONTROL_REJECTED or DocumentStatus.SENTTOBANKINVP
                or DocumentStatus.ERROR_RECEIVING_UNK =>
                "В случае вопросов, пожалуйста, обратитесь в техническую поддержку Мультибанка.",
            DocumentStatus.CONVERT_ERROR or DocumentStatus.DUPLICATE =>
                "Убедитесь в корректности содержимого документа. В случае вопросов, " +
                "пожалуйста, обратитесь в техническую поддержку Мультибанка.",
            _ => null
        };

    /// <summary>
    /// Отметка финального статуса
    /// </summary>
    public static bool IsFinalStatus(
        this DocumentStatus status,
        DocumentType? documentType = null)
    {
        // The document type picks which set counts as final. Null, or any type other than
        // BankLetter and CurrencyContract, uses the general set. For a bank letter only REJECTED
        // and DONE are final. For a currency contract UNK_RECEIVED is final and DONE is not, so
        // DONE with CurrencyContract returns false, while DONE with no type returns true. Statuses
        // outside every set, such as DRAFT or PENDING, are never final. These sets differ from
        // DoneStatuses, which also holds DRAFT and ERROR, so the two checks can give different
        // answers for the same status.
        return documentType switch
        {
            DocumentType.BankLetter => status is DocumentStatus.REJECTED or DocumentStatus.DONE,
            DocumentType.CurrencyContract =>
                status is DocumentStatus.UNK_RECEIVED or DocumentStatus.NACCEPT or
                    DocumentStatus.REJECTED or DocumentStatus.CANCELED or DocumentStatus.DELIVERERR
                    or DocumentStatus.REFUSED,
            _ => status is DocumentStatus.DONE or DocumentStatus.NACCEPT or DocumentStatus.REJECTED or
                DocumentStatus.CANCELED or DocumentStatus.DELIVERERR or DocumentStatus.REFUSED
        };
    }

    /// <summary>
    /// Индекс порядка для определения последовательности
    /// </summary>
    public static int GetOrderIndex(this DocumentStatus status)
        => status switch
        {
            DocumentStatus.SENDINGTONSD
                => 0,
            DocumentStatus.SENTTONSD or DocumentStatus.RESENDING
                => 1,
            DocumentStatus.NACCEPT or DocumentStatus.SENTTODEST or DocumentStatus.TERMINAL_SEND_ERROR
                or DocumentStatus.SENT_TO_CYRIBEX_ADAPTER or DocumentStatus.WAITING_BANK_RESPONSE
                => 2,
            DocumentStatus.DELIVERED or DocumentStatus.DELIVERERR
                or DocumentStatus.DELIVERED_TO_CYRIBEX_ADAPTER => 3,
            DocumentStatus.RECEIVED or DocumentStatus.RECORD_ID_RECEIVED => 4,
            DocumentStatus.PENDING => 5,
            DocumentStatus.ACCEPTED or DocumentStatus.PARTIALLY => 6,
            DocumentStatus.VALID => 7,
            DocumentStatus.ACCEPTEDCHECKED => 8,
            DocumentStatus.ACCEPTEDTOEXEC => 9,
            DocumentStatus.ACTION_IS_REQUIRED_SBBOL => 10,
            DocumentStatus.PARTIALLY_DONE => 11,
            DocumentStatus.DONE => 12,
            DocumentStatus.REJECTED or DocumentStatus.REFUSED
                or DocumentStatus.PROCESSED or DocumentStatus.PROCESSING_ERROR
                or DocumentStatus.SPFS_SENT_TO_DEST or DocumentStatus.SPFS_CONTROL_REJECTED
                or DocumentStatus.RECEIVED_WITH_ERRORS or DocumentStatus.SPFS_DELIVERED_TO_DEST
                or DocumentStatus.REQUEST_UNK or DocumentStatus.UNK_RECEIVED => int.MaxValue,
            _ => -1
        };

    /// <summary>
    /// Русское описание переданного статуса документа
    /// </summary>
    /// <param name="status">Статус документа</param>
    /// <param name="category">Категория документа</param>
    public static string Description(
        this DocumentStatus status,
        DocumentCategory category = DocumentCategory.GENERIC)
    {
        // Arms are tested top to bottom, so the guarded SPFS arms for SENTTODEST and DELIVERED
        // must stay above their unguarded arms. With the default GENERIC category, DELIVERED gives
        // the recipient wording; with SPFS it gives the service-bureau wording. The category
        // changes the text of only these two statuses. A status without an arm, such as a newly
        // added enum member, throws NotImplementedException naming that status, so every new
        // DocumentStatus value needs a text here. The category can come from
        // CategoryHelper.MapToCategory, which yields SPFS for the six Spfs document types listed
        // there.
        return status switch
        {
            DocumentStatus.SENTTODEST when category == DocumentCategory.SPFS => "Направлено в сервис-бюро",
            DocumentStatus.SENTTODEST => "Направлено получателю",
            DocumentStatus.DELIVERED when category == DocumentCategory.SPFS => "Доставлено в сервис-бюро",
            DocumentStatus.DELIVERED => "Доставлено получателю",
            DocumentStatus.DRAFT => "Черновик",
            DocumentStatus.DELETED => "Удален",
            DocumentStatus.READY_TO_ARCHIVATE => "Готов к архивации",
            DocumentStatus.READY_TO_DELETE => "Готов к удалению",
            DocumentStatus.ARCHIVATE_FAILED => "Ошибка архивации",
            DocumentStatus.DELETE_FAILED => "Ошибка удаления",
            DocumentStatus.SENDINGTONSD => "Отправка в DORBEREL",
            DocumentStatus.SENTTONSD => "Направлено в DORBEREL",
            DocumentStatus.NACCEPT => "Ошибка отправки",
            DocumentStatus.RECEIVED => "Получено",
            DocumentStatus.REJECTED => "Отклонено банком",
            DocumentStatus.ACCEPTEDTOEXEC => "Принято к исполнению",
            DocumentStatus.ACCEPTEDCHECKED => "Принято, проверены реквизиты плательщика",
            DocumentStatus.PARTIALLY_DONE => "Частично исполнено",
            DocumentStatus.DONE => "Исполнено",
            DocumentStatus.ERROR => "Ошибка. Статус не распознан",
            DocumentStatus.DELIVERERR => "Ошибка доставки",
            DocumentStatus.REFUSED => "Отказано",
            DocumentStatus.PROCESSED => "Обработано",
            DocumentStatus.CONVERT_ERROR => "Ошибка преобразования",
            DocumentStatus.TERMINAL_ERROR => "Ошибка терминала",
            DocumentStatus.TERMINAL_SEND_ERROR => "Ошибка при отправке",
            DocumentStatus.ACCEPTED => "Принято",
            DocumentStatus.VALID => "Принято и прошло валидацию",
            DocumentStatus.PARTIALLY => "Частично принято",
            DocumentStatus.PENDING => "Ожидание",
            DocumentStatus.REMINDER => "Напоминание",
            DocumentStatus.INCORRECT => "Неправильное название файла",
            DocumentStatus.CORRUPTED => "Поврежденный файл",
            DocumentStatus.UNDER_CONTROL => "На контроле",
            DocumentStatus.CONTROL_REJECTED => "Отклонен на этапе контроля",
            DocumentStatus.ACTION_IS_REQUIRED => "Требует действия",
            DocumentStatus.ACTION_IS_REQUIRED_SBBOL => "Требует действия в Банк-Клиенте",
            DocumentStatus.IN_SIGN_QUEUE => "В очереди на подписание",
            DocumentStatus.IN_SEND_QUEUE => "В очереди на отправку",
            DocumentStatus.IN_IMPORT_QUEUE => "Обрабатывается",
            DocumentStatus.IN_STATEMENT_IMPORT_QUEUE => "Обрабатывается (выписка)",
            DocumentStatus.FILE_SEND_REQUIRED => "Требуется досыл файла",
            DocumentStatus.CANCELED => "Отклонено пользователем",
            DocumentStatus.RECEIVED_WITH_ERRORS => "Получено с ошибками",
            DocumentStatus.SPFS_CONTROL_REJECTED => "Отклонено контролем СПФС",
            DocumentStatus.SPFS_SENT_TO_DEST => "Направлено получателю СПФС",
            DocumentStatus.SPFS_DELIVERED_TO_DEST => "Доставлено получателю СПФС",
            DocumentStatus.SENT_TO_CYRIBEX_ADAPTER => "Направлено адаптеру в DORBEREL",
            DocumentStatus.DELIVERED_TO_CYRIBEX_ADAPTER => "Доставлено адаптеру в DORBEREL",
            DocumentStatus.EXPORT_PROCESSING => "В процессе экспорта",
            DocumentStatus.RESENDING => "Повторная отправка",
            DocumentStatus.PROCESSING_ERROR => "Ошибка при обработке",
            DocumentStatus.SENTTOBANKINVP => "Направлено в банк в составе ВП",
            DocumentStatus.WAITING_FOR_MONEY => "Ожидание поступления средств",
            DocumentStatus.DEPO_OPEN => "Депозит открыт",
            DocumentStatus.DEPO_CLOSED => "Депозит закрыт",
            DocumentStatus.REQUEST_UNK => "Запрос УНК",
            DocumentStatus.UNK_RECEIVED => "УНК получен",
            DocumentStatus.ERROR_RECEIVING_UNK => "Ошибка при получении УНК",
            DocumentStatus.ATTACHMENT_DELIVERED => "Вложение доставлено",
            DocumentStatus.WAITING_BANK_RESPONSE => "Ожидание ответа от банка",
            DocumentStatus.RECORD_ID_RECEIVED => "Получен внешний идентификатор",
            DocumentStatus.DUPLICATE => "Дубликат",
            _ => throw new NotImplementedException($"Неизвестный статус документа {status}")
        };
    }
}
