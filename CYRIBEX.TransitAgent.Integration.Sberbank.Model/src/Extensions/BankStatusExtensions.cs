/*
 * Classifies BankStatus values for status tracking. IsFinalStatus checks membership in a fixed
 * list of eighteen statuses, and GetDescription turns any status into a pair of Russian display
 * texts: a short name and a longer description. The two methods share no state and do not call
 * each other, so a status can be described whether or not it is final. Both work on the enum value
 * alone and read no other data.
 */
using System.Linq;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Extensions;

/// <summary>
/// Holds static extension methods only. The finality list is a static readonly field, so it is
/// built once, when the class is first used, and shared by all calls.
/// </summary>
public static class BankStatusExtensions
{
    /// <summary>
    /// Only membership in this list decides finality; the wording of a status's description plays
    /// no part. CHECKERROR_BANK is final while CHECKERROR is not. RECALL is final while
    /// RECALL_BY_BANK and REQUESTED_RECALL are not. ACCEPTED_BY_CFE and REFUSED_BY_CFE are final
    /// while TRIED_BY_CFE and ACCEPTED are not. DELAYED and WAITSENDDOCUMENT also count as final. A
    /// BankStatus member that is not listed here is never reported as final.
    /// </summary>
    private static readonly BankStatus[] FinalStatuses = new[]
    {
        BankStatus.IMPLEMENTED,
        BankStatus.INVALIDEDS,
        BankStatus.REQUISITEERROR,
        BankStatus.DELAYED,
        BankStatus.REFUSEDBYABS,
        BankStatus.UNABLE_TO_RECEIVE,
        BankStatus.FRAUDDENY,
        BankStatus.RECALL,
        BankStatus.CHECKERROR_BANK,
        BankStatus.NONEACCEPTANCE,
        BankStatus.ACCEPTED_BY_CFE,
        BankStatus.REFUSED_BY_CFE,
        BankStatus.PARTIMPLEMENTED,
        BankStatus.REFUSEDBYBANK,
        BankStatus.INCONSISTENT_DATA,
        BankStatus.WAITSENDDOCUMENT,
        BankStatus.PUBLISHED_BY_BANK,
        BankStatus.DENIED
    };

    /// <summary>
    /// Does a linear search over the eighteen entries. Any value not listed returns false,
    /// including an integer cast to BankStatus that names no member. Example: IMPLEMENTED returns
    /// true and ACCEPTED returns false.
    /// </summary>
    public static bool IsFinalStatus(this BankStatus bankStatus)
    {
        // Contains on this array uses the enum's default equality, so values are compared by their
        // underlying number.
        return FinalStatuses.Contains(bankStatus);
    }

    /// <summary>
    /// Returns a named tuple, so callers can read the result as .Name and .Description. Name is the
    /// short label and Description the longer text. For several statuses, such as WAITSENDDOCUMENT
    /// and PARTIMPLEMENTED, both parts hold the same string.
    /// </summary>
    public static (string Name, string Description) GetDescription(this BankStatus bankStatus)
    {
        // Each arm matches one constant, so the order of the arms does not matter and no status
        // has two arms. Example: IMPLEMENTED yields ("Исполнен", "Электронный документ исполнен
        // Банком"). Any value without an arm falls to the discard arm, whether it is an enum
        // member that has no arm or an undefined cast. That arm yields ("Ошибка", "Статус не
        // распознан"), an error label saying the status was not recognized, instead of throwing.
        return bankStatus switch
        {
            BankStatus.ACCEPTED => ("Принят", "Электронный документ принят на стороне Банка"),
            BankStatus.ACCEPTED_BY_ABS => ("Принят АБС", "Электронный документ был принят к обработке в АБС Банка"),
            BankStatus.CARD2 => ("Картотека 2", "Электронный документ передан в картотеку в ожидание средств на счету клиента"),
            BankStatus.CHECKERROR => ("Ошибка контроля", "ЭД сформирован, но при сохранении не прошел проверку корректности заполнения полей и сохранен с имеющимися в нем ошибками."),
            BankStatus.CHECKERROR_BANK => ("Ошибка контроля, Банк", "ЭД сформирован, но при сохранении не прошел проверку корректности заполнения полей и сохранен с имеющимися в нем ошибками."),
            BankStatus.CREATED => ("Создан", "Документ записан в БД, проверки не выполнялись"),
            BankStatus.DELAYED => ("Приостановлен", "Обработка электронного документа была приостановлена"),
            BankStatus.DELETED => ("Удалён", "Электронный документ удалён"),
            BankStatus.DELIVERED => ("Доставлен", "Запрос доставлен в ДБО и взят в обработку"),
            BankStatus.EXPORTED => ("Выгружен", "Электронный документ выгружен Банком в АБС"),
            BankStatus.EXPORT_ERROR => ("Ошибка экспорта", "Электронный документ не выгрузился в АБС Банка"),
            BankStatus.FRAUDALLOW => ("Одобрен ФРОД", "Проверка во ФРОДЕ прошла успешно, переход на «Принят»"),
            BankStatus.FRAUDDENY => ("Отвергнут ФРОД", "Документ отказан на основе проверки в АС Fraud-мониторинг, переходим в «Отвергнут банком»"),
            BankStatus.FRAUDREVIEW => ("На проверке у специалиста Банка", "Со стороны ФРОД-анализа получен статус документа «На проверке у специалиста Банка»"),
            BankStatus.FRAUDSENT => ("Отправлен во ФРОД", "Документ отправлен на проверку в АС Fraud - мониторинг"),
            BankStatus.FRAUDSMS => ("Требуется подтверждение sms-паролем", "Со стороны ФРОД-анализа получен статус документа «Требуется подтверждение sms-паролем»"),
            BankStatus.IMPLEMENTED => ("Исполнен", "Электронный документ исполнен Банком"),
            BankStatus.VALIDEDS => ("ЭП/АСП верна", "Проверка ЭП под ЭД на стороне Банка дала положительный результат"),
            BankStatus.INVALIDEDS => ("ЭП/АСП не верна", "Проверка ЭП под ЭД на стороне Банка дала отрицательный результат"),
            BankStatus.ON_PROCESSING => ("На обработке", "Документ с этим статусом автоматически направляется на обработку клиентом, либо автоматическую обработку по клиентской настройке"),
            BankStatus.PARTSIGNED => ("Частично подписан", "ЭД подписан частью подписей, входящих в предусмотренный для данного документа комплект подписей."),
            BankStatus.PROCESSERROR => ("Отказан", "Документ отказан"),
            BankStatus.PROCESSING => ("В обработке", "Клиент сформировал «Заявление об акцепте/частичном акцепте/отказе от акцепта»"),
            BankStatus.RECALL => ("Отозван", "Электронный документ был отозван Клиентом по запросу"),
            BankStatus.REFUSEDBYABS => ("Отказан АБС", "ЭД не прошел проверки в АБС."),
            BankStatus.REQUISITEERROR => ("Ошибка реквизитов", "Электронный документ не прошел логические контроли Системы ДБО при приеме на стороне Банка или Запрос на выписку превышает 15 дней"),
            BankStatus.SENT_TO_ADMIN => ("Передан администратору", "Промежуточный транспорт, документ передан Администратору"),
            BankStatus.SIGNED => ("Подписан", "ЭД подписан предусмотренным для него комплектом подписей. Документ с этим статусом может быть отправлен для исполнения в банк либо с документа может быть снята подпись(ЭД возвращается к статусу \"Частично подписан\")."),
            BankStatus.SUBMITTED => ("Представлен", "Электронный документ принят ВК"),
            BankStatus.TRIED => ("Проверен", "Документ проверен банком"),
            BankStatus.CORRESPONDENT_APPROVE_WAITING => ("Ожидает подтверждения контрагента", "Документ ожидает подтверждения контрагента"),
            BankStatus.SIGNED_BANK => ("Подписан Банком", "Документ подписан на стороне банка"),
            BankStatus.UNABLE_TO_RECEIVE => ("Ошибка при приеме", "Ошибка при приеме"),
            BankStatus.IMPORTED => ("Импортирован", "Документ импортирован"),
            BankStatus.ACCEPTANCE => ("Акцептован", "Документ акцептован получателем"),
            BankStatus.NONEACCEPTANCE => ("Отказ от акцепта", "Получатель отказался от акцепта"),
            BankStatus.SENDED_TO_PAYER => ("Отправлен плательщику", "Документ отправлен плательщику"),
            BankStatus.ACCEPTED_BY_CFE => ("Принят ВК", "Документ валютного контроля принят"),
            BankStatus.REFUSED_BY_CFE => ("Отклонен ВК", "Документ валютного контроля отклонен"),
            BankStatus.TRIED_BY_CFE => ("Проверяется ВК", "Документ валютного контроля на проверке"),
            BankStatus.WAITSENDDOCUMENT => ("Ожидает досыла документа", "Ожидает досыла документа"),
            BankStatus.PARTIMPLEMENTED => ("Частично исполнен", "Частично исполнен"),
            BankStatus.REFUSEDBYBANK => ("Отказан Банком", "Отказан Банком"),
            BankStatus.INCONSISTENT_DATA => ("Нарушена целостность документа", "Нарушена целостность документа"),
            BankStatus.PROCESSED => ("Обработан", "Обработан"),
            BankStatus.RECALL_BY_BANK => ("Отозван Банком", "Отозван Банком"),
            BankStatus.RATE_CONFIRMATION => ("На подтверждении курса", "На подтверждении курса"),
            BankStatus.UNABLE_TO_SEND_ATT => ("Ошибка выгрузки в ЕСМ", "Ошибка выгрузки в ЕСМ"),
            BankStatus.IN_WORK => ("В работе", "Документ в работе"),
            BankStatus.PREPARING_ANSWER => ("Подготовка ответа", "Подготовка ответа"),
            BankStatus.RECEIVED_BY_CRM => ("Принят CRM", "Документ принят CRM"),
            BankStatus.REGISTERED_CRM => ("Зарегистрирован в CRM", "Документ зарегистрирован CRM"),
            BankStatus.DELIVERED_RZK => ("Доставлен в СБК", "Электронный документ отправлен в СБК и получен квиток о доставке"),
            BankStatus.NOT_ACCEPTED_RZK => ("Не принят СБК", "Электронный документ не прошел логические контроли СБК"),
            BankStatus.PROCESSING_RZK => ("Обрабатывается СБК", "ЭД успешно прошел проверки ЭП и логические проверки СБК"),
            BankStatus.REQUESTED_RECALL => ("Запрошен отзыв", "Документ отозван"),
            BankStatus.RZK_SIGN_ERROR => ("Ошибка ЭП СБК", "Проверка подписи под ЭД на стороне СБК дала отрицательный результат"),
            BankStatus.SENDING_TO_RZK => ("Отправляется в СБК", "Электронный документ отправлен в СБК, но не получен квиток о доставке"),
            BankStatus.TO_PROCESSING_RZK => ("К отправке в СБК", "ЭД подписан предусмотренным для него комплектом о доставке"),
            BankStatus.REFUSED_BY_RZK => ("Отказан контролирующей организацией", "Электронный документ не прошел проверки контролирующей организацией"),
            BankStatus.PUBLISHED_BY_BANK => ("Издан Банком", "Издан Банком"),
            BankStatus.AWAITING_CONFIRMATION => ("Ожидает подтверждения", "Подписант должен подтвердить заявления дистанционно"),
            BankStatus.CONFIRMED => ("Подтвержден", "Подписант успешно подтвердил запрос на выпуск сертификата"),
            BankStatus.DENIED => ("Отказано в сертификации", "Ошибка в процессе выпуска сертификата либо отказано в сертификации"),
            BankStatus.WAITING_BANK_RESPONSE => ("Ожидание ответа от банка", "Ошибка в процессе отправки"),
            _ => ("Ошибка", "Статус не распознан")
        };
    }
}
