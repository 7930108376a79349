namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

/// <summary>
/// Статусы документов в T-банке
/// </summary>
public enum BankStatus
{
    /// <summary>
    /// Статус не определен (код статуса не соответствует ни одному из доступных значений RQR_status)
    /// </summary>
    UNKNOWN,

    /// <summary>
    /// В процессе исполнения
    /// </summary>
    IN_PROGRESS,

    /// <summary>
    /// Исполнено
    /// </summary>
    EXECUTED,

    /// <summary>
    /// Ошибка исполнения
    /// </summary>
    FAILED,

    /// <summary>
    /// Исполнение отменено
    /// </summary>
    CANCELLED,

    /// <summary>
    /// Документ принят банком
    /// </summary>
    ACCEPTED,

    /// <summary>
    /// Черновик
    /// </summary>
    DRAFT,

    /// <summary>
    /// Частично исполнен
    /// </summary>
    PART_EXEC,

    /// <summary>
    /// Отклонен
    /// </summary>
    REJECTED,

    /// <summary>
    /// В ошибке
    /// </summary>
    ERROR,

    /// <summary>
    /// Одобрен
    /// </summary>
    APPROVED,

    /// <summary>
    /// Отказ
    /// </summary>
    DECLINED,

    /// <summary>
    /// Подача
    /// </summary>
    SUBMITTED,

    /// <summary>
    /// Документ успешно загружен в банк, но он пока не обработан
    /// </summary>
    UPLOADED,

    /// <summary>
    /// Ошибка при загрузке документа
    /// </summary>
    UPLOAD_ERROR,

    /// <summary>
    /// Ожидание
    /// </summary>
    PENDING,

    /// <summary>
    /// Не передано
    /// </summary>
    UNSENT,

    /// <summary>
    /// Контроль пройден
    /// </summary>
    VERIFIED,

    /// <summary>
    /// Передано в банк
    /// </summary>
    SENT,

    /// <summary>
    /// Получен номер ПП в эл.сервисе
    /// </summary>
    RECORD_ID_RECEIVED,

    /// <summary>
    /// Подписывается
    /// </summary>
    SIGNING,

    /// <summary>
    /// Удален
    /// </summary>
    DELETED,

    /// <summary>
    /// Подписан
    /// </summary>
    SIGNED,

    /// <summary>
    /// Не подписан
    /// </summary>
    UNSIGNED,

    RECEIVED,

    COMPLETED,

    PROCESSING,

    Error,

    Success,

    PaymentCreationError,

    ErrorPayroll200,

    Sts104,

    Sts105
}
