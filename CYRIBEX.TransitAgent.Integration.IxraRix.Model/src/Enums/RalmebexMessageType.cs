namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums
{
    /// <summary>
    /// Values are implicit and positional. Adding a member anywhere but the end changes the numbers
    /// of those after it.
    /// </summary>
    public enum RalmebexMessageType
    {
        /// <summary>
        /// Неизвестный тип сообщения.
        /// </summary>
        UnknownType,

        /// <summary>
        /// Запрос на аутентификацию.
        /// </summary>
        AuthRequest,

        /// <summary>
        /// Ответ на запрос аутентификации.
        /// </summary>
        AuthResponse,

        /// <summary>
        /// Запрос статуса документа.
        /// </summary>
        StatusRequest,

        /// <summary>
        /// Ответ на запрос статуса.
        /// </summary>
        StatusResponse,

        /// <summary>
        /// Запрос выписки.
        /// </summary>
        StatementRequest,

        /// <summary>
        /// Ответ с выпиской.
        /// </summary>
        StatementResponse,

        /// <summary>
        /// Запрос отправки документа.
        /// </summary>
        PaymentRequest,

        /// <summary>
        /// Тип ответа Подписанты запроса письма в банк.
        /// </summary>
        GetAdapterUsersResponse,

        /// <summary>
        /// Запрос отправки вложений.
        /// </summary>
        AttachmentRequest,

        /// <summary>
        /// Запрос тегов файлов вложений.
        /// </summary>
        AttachmentResponse,

        /// <summary>
        /// Request and response pair for sending a letter to the bank.
        /// </summary>
        BankLetterRequest,

        BankLetterResponse,

        /// <summary>
        /// Request and response pair for receiving letters from the bank.
        /// </summary>
        FromBankLetterRequest,

        FromBankLetterResponse,

        /// <summary>
        /// Отзыв ранее направленных заявлений/поручений 
        /// </summary>
        RevokeRequest,

        /// <summary>
        /// Ответ на запрос отзыва ранее направленных заявлений/поручений
        /// </summary>
        RevokeResponse,

        /// <summary>
        /// Ответ с идентификатором АПИ для продолжения взаимодействия
        /// </summary>
        ApiIdResponse,

        /// <summary>
        /// Ответ с идентификатором АПИ для письма в банк
        /// </summary>
        LetterApiIdResponse,

        /// <summary>
        /// Ответ со статусом по письму в банк
        /// </summary>
        LetterStatusResponse,

        /// <summary>
        /// Запрос на получение данных по клиентам и счетам
        /// </summary>
        AccountInfosRequest,

        /// <summary>
        /// Ответ с данными по клиентам и счетам
        /// </summary>
        AccountInfosResponse,

        // Message types the adapter's services use, added after the existing values.
        Authorization,
        AuthorizationSuccess,
        RejectedDocumentSendingResult,
        ExportDocumentRequest,
        ExportDocumentResponse,
        ExportContractResponse,
        /// <summary>
        /// Платёжное поручение (пакет в open-api/v1/payments/ruble/pack).
        /// </summary>
        PI001,
        /// <summary>
        /// Отзыв документа (пакет в open-api/v1/payments/ruble/revocation/pack).
        /// </summary>
        PI015,
        /// <summary>
        /// Письмо в банк (пакет в open-api/v1/letters/pack).
        /// </summary>
        BE031,
        ExportLetterRequest,
        ExportStatementRequest
    }
}
