namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums
{
    /// <summary>
    /// Values are numbered by position, and UNKNOWN is zero and the default. Inserting or
    /// reordering members shifts the number of every member after it.
    /// </summary>
    public enum BankStatus
    {
        UNKNOWN, // Неизвестный статус
        SEND_ERROR, // Ошибка при отправке
        INVALID, // Ошибка при доставке
        IMPORTED, // Передаётся в банк
        REJECTED, // Не принято банком
        PENDING, // В ожидании, вроде как платеж холдится
        DRAFT, // Черновик
        RECEIVED_WITH_ERRORS, // Документ доставлен в банк, но есть ошибки. Документ не принят
        IMPORTED_READY_FOR_SIGNING, // Готов к подписи
        NEEDS_OTHER_SIGNATURES, // Нужна подпись другого участника документа
        READY_FOR_SENDING, // Документ подписан и готов к отправке
        PROCESSING, // Документ принят банком и передается дальше
        NEEDS_ATTENTION, // Требует внимания. по сути статус платежа, который пока не попадает ни в один из статусов
        ACCEPTED, // Принятие документа
        ACCEPTED_CHECKED, // Принятие документа(проверен и сформирован запрос на передачу в ЦБ)
        RECEIVED, // Исполнен, деньги зачислены на счет банка
        PARTIALLY_DONE, // Частично исполнен. Нужно смотреть секцию сателлитов. Не все платежи успешно. Где - то код ответа pacs002 - RCVD, где - то RJCT
        DONE, // Успешно исполнен. В секции сателлитов все платежи успешны. В транзите их нет
        DELETED, // Удалён
        PAYMENT_ID_NOT_FOUND, // Ошибка во время перевода
        DUPLICATE, // Дубликат, отправлен повторно
        CANCELED, // Отменён
        DELIVERY_ERROR, // Ошибка при доставке документа

        // ISO 20022 statuses the adapter reads from pain.002 documents, added after the API statuses.
        Default,
        Rejected,
        Pending,
        AcceptedWithChange,
        AcceptedCustomerProfile,
        PartiallySigned,
        FullySigned,
        AcceptedSettlementInProcess,
        Attention,
        PartiallyAccepted,
        Accepted,
        Deleted,
        NotFound,
        Blocked,
        Cancelled,
        Annulled,
        PaymentUnsigned
    }
}
