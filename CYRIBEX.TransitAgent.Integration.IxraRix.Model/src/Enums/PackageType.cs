namespace CYRIBEX.TransitAgent.Integration.IxraRix.Model.Enums
{
    /// <summary>
    /// Codes are explicit and not contiguous. 19, 29, 30 and others are absent, so do not renumber
    /// them.
    /// </summary>
    public enum PackageType
    {
        /// <summary>
        /// Письмо в банк
        /// </summary>
        LetterToBank = 1,

        /// <summary>
        /// Поручение на оплату
        /// </summary>
        RublePaymentOrder = 2,

        /// <summary>
        /// Поручение на покупку иностранной валюты
        /// </summary>
        CurrencyPaymentOrder = 3,

        /// <summary>
        /// Выписка
        /// </summary>
        Statement = 4,

        /// <summary>
        /// Заявление на конверсию
        /// </summary>
        Conversion = 5,

        /// <summary>
        /// Письмо из банка
        /// </summary>
        LetterFromBank = 6,

        /// <summary>
        /// Explicit code 7. Left undocumented here.
        /// </summary>
        Ivo = 7,

        /// <summary>
        /// Платежное поручение на перечисление денежных средств со специального транзитного счета
        /// </summary>
        TransitAccountPaymentOrder = 8,

        /// <summary>
        /// Пакет документов с разрешениями ВК
        /// </summary>
        CustomDeclaration = 9,

        /// <summary>
        /// ЭСПД
        /// </summary>
        Spd = 10,

        /// <summary>
        /// Запрос на предоставление справочника уникальных номеров контрактов
        /// </summary>
        UnkReference = 11,

        /// <summary>
        /// Заявление на присвоение уникального номера контракта
        /// </summary>
        UnkApplication = 12,

        /// <summary>
        /// ЭСПВБК I раздел
        /// </summary>
        VbkFirstSection = 13,

        /// <summary>
        /// Заявление на внесение изменений в сведения ВБК
        /// </summary>
        VbkAlterationApplication = 14,

        /// <summary>
        /// ВБК
        /// </summary>
        Vbk = 15,

        /// <summary>
        /// Заявление о закрытии ВБК
        /// </summary>
        VbkCloseApplication = 16,

        /// <summary>
        /// Акцепт / полное акцепт / частичный акцепт / отказ / автоакцепт ВБК
        /// </summary>
        VbkAcceptance = 17,

        /// <summary>
        /// Заявление о востребовании информации
        /// </summary>
        VkInquiryApplication = 18,

        /// <summary>
        /// Запрос на получение данных по клиенту
        /// </summary>
        ClientRequisitesRequest = 20,

        /// <summary>
        /// Запрос на получение данных по счетам клиента
        /// </summary>
        AccountRequisitesRequest = 21,

        /// <summary>
        /// Запрос на получение справок по клиенту
        /// </summary>
        ClientCertificatesRequest = 22,

        /// <summary>
        /// Заявление на открытие (изменение) счета в рублях РФ
        /// </summary>
        AccountApplication = 23,

        /// <summary>
        /// Заявление на закрытие счета в рублях РФ
        /// </summary>
        AccountClosureApplication = 24,

        /// <summary>
        /// Поручение на проведение операций по счету, отсутствующий в справочнике операций
        /// </summary>
        NonAlternativeApplication = 25,

        /// <summary>
        /// Запрос на инкрементальную выписку по счету клиента
        /// </summary>
        IncrementalStatement = 26,

        /// <summary>
        /// Входящее письмо банка, полученное банком, от подчиненного юридического лица холдинга
        /// </summary>
        LetterFromBankByHolding = 27,

        /// <summary>
        /// Explicit code 28. The numbering resumes at 31 below.
        /// </summary>
        RegistryPaymentOrder = 28,

        /// <summary>
        /// Реестр (файл) с данными по сотрудникам (карточный продукт)
        /// </summary>
        SalaryCardReestr = 31,

        /// <summary>
        /// Список счетов для начисления заработной платы
        /// </summary>
        SalaryAccounts = 32,

        /// <summary>
        /// Зачисление средств на счета сотрудников
        /// </summary>
        SalaryFundsTransfer = 33,

        /// <summary>
        /// Данные по уволенным сотрудникам
        /// </summary>
        SalaryDismissalReestr = 34,

        /// <summary>
        /// Заявление на включение в продукт
        /// </summary>
        SalaryManagementApplication = 35,

        /// <summary>
        /// Заявление о распределении транша на отраслевой счет в рамках договора об открытии невозобновляемой кредитной линии
        /// </summary>
        CreditTrancheApplication = 41,

        /// <summary>
        /// Заявление на отзыв документа
        /// </summary>
        Revoke = 43
    }
}
