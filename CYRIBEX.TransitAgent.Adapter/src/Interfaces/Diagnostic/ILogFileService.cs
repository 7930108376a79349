using CYRIBEX.TransitAgent.Adapter.Models;

namespace CYRIBEX.TransitAgent.Adapter.Interfaces.Diagnostic
{
    /// <summary>
    /// Сервис работы с файлами логов.
    /// </summary>
    public interface ILogFileService
    {
        /// <summary>
        /// Получить архив логов за сегодня.
        /// </summary>
        SimpleFile GetTodayLogZip();
        
        /// <summary>
        /// Получить файлы логов за дату.
        /// </summary>
        SimpleFile[] GetLogFiles(DateTime date);
        
        /// <summary>
        /// Получить файлы логов старше и равные указанной дате.
        /// </summary>
        SimpleFile[] GetLogFilesFromDate(DateTime date);
    }
}
