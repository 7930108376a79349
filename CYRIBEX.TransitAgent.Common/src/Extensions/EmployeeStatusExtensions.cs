/*
 * Maps each EmployeeStatus value to the Russian status text used in output. UNKNOWN maps to an
 * empty string, and a value with no case here throws NotImplementedException at runtime.
 */
using CYRIBEX.TransitAgent.Common.Enums;
using System;

namespace CYRIBEX.TransitAgent.Common.Extensions;

public static class EmployeeStatusExtensions
{
    public static string GetStatusText(this EmployeeStatus status)
    {
        // The strings are returned exactly as written and mix forms: some are camel-cased single
        // tokens, others contain spaces. Editing one changes the text that every caller receives
        // for that status.
        return status switch
        {
            EmployeeStatus.UNKNOWN => string.Empty,
            EmployeeStatus.CREDITED => "зачислено",
            EmployeeStatus.NOT_CREDITED => "неЗачислено",
            EmployeeStatus.MISSING_ACCOUNT => "счетОтсутствует",
            EmployeeStatus.CLOSED_ACCOUNT => "счетЗакрыт",
            EmployeeStatus.FIO_ERROR => "ошибкаВФИО",
            EmployeeStatus.CREDITED_SNP => "ЗачисленоСНП",
            EmployeeStatus.PROCESSING => "На обработке",
            EmployeeStatus.RECEIVED => "Получено банком",
            EmployeeStatus.ACCOUNT_OPENED => "счетОткрыт",
            EmployeeStatus.ACCOUNT_NOT_OPENED => "счетНеОткрыт",
            EmployeeStatus.PROCESSED => "Обработан",
            EmployeeStatus.REJECTED => "Отклонен",
            _ => throw new NotImplementedException($"Not expected value {status}")
        };
    }
}
