namespace CYRIBEX.TransitAgent.Adapter.Enums
{
    /// <summary>
    /// Stage of a message on the adapter. Values are explicit and may be stored, so existing
    /// numbers must not be changed or reused.
    /// </summary>
    public enum MessageStatus
    {
        /// <summary>
        /// Неизвестный (Не был определен на заявке)
        /// </summary>
        UnknownStatus = 0,
        
        /// <summary>
        /// Создана адаптером
        /// </summary>
        CreatedOnAdapter = 1,
        
        /// <summary>
        /// Полученно адаптером
        /// </summary>
        ReceivedOnAdapter = 2,
        
        /// <summary>
        /// Обработано адаптером
        /// </summary>
        ProcessedOnAdapter = 3,
        
        /// <summary>
        /// Ошибка обработки адаптером
        /// </summary>
        ProcessingErrorOnAdapter = 4,
        
        /// <summary>
        /// Готово к передаче с адаптера
        /// </summary>
        ReadyToSendFromAdapter = 5,
        
        /// <summary>
        /// Отправленно на терминал
        /// </summary>
        SendToTerminal = 6,
        
        /// <summary>
        /// Полученно терминалом
        /// </summary>
        ReceivedOnTerminal = 7,
        
        /// <summary>
        /// В очереди на обработку адаптером
        /// </summary>
        PendingOnAdapter = 8,
        
        /// <summary>
        /// Ожидает скачивания вложений под пакет
        /// </summary>
        AwaitDownloadBfAttachments = 9,

        // Statuses the bank adapters set, added after the existing numbers.
        Processing = 10,
        Failed = 11,
        CreatedError = 12,
        OnFrameStation = 13,
        FinishedWithError = 14,
        Success = 15,
        Received = 16,
        WaitingConfirmation = 17,
        AttemptsCompleted = 18,
        WaitingSend = 19,
        D6 = 20
    }
}
